namespace Pelnoro.Components
{
    /// <summary>
    /// The app's font families: Source Sans Pro for text, Fieldwork for titles.
    /// </summary>
    public enum FontFamilyType
    {
        SourceSansPro,
        Fieldwork
    }
}

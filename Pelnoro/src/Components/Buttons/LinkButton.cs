namespace Pelnoro.Components.Buttons
{
    /// <summary>
    /// A text button that reads as a link; pages set its link colour.
    /// </summary>
    public class LinkButton : BDButton
    {
    }
}

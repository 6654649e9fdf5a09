namespace Pelnoro.Components.Buttons
{
    /// <summary>
    /// A small rounded action button inside a card; its look is its style in BaseStyles.
    /// </summary>
    public class PillButton : BDButton
    {
    }
}

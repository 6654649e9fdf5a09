namespace Pelnoro.Components.Buttons
{
    /// <summary>
    /// The main action button of a page; its look is its style in BaseStyles.
    /// </summary>
    public class PrimaryButton : BDButton
    {
    }
}

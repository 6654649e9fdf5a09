namespace Pelnoro.Droid
{
    /// <summary>
    /// Ids of the app's Android resources (Resources/), as the Xamarin.Android build generates them.
    /// </summary>
    public partial class Resource
    {
        public partial class Drawable
        {
            public const int Background_checkbox_ripple = 2131165272;
            public const int Checkmark = 2131165290;
            public const int Ic_notification = 2131165341;
        }
    }
}

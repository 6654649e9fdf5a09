using Xamarin.Forms;

namespace LANBEREX.Common.Mobile.Effects.Touch
{
    /// <summary>
    /// The stages of one touch that the platform effect reports.
    /// </summary>
    public enum TouchActionType
    {
        Entered,
        Pressed,
        Moved,
        Released,
        Exited,
        Cancelled
    }

    public delegate void TouchActionEventHandler(object sender, TouchActionEventArgs args);

    /// <summary>
    /// One stage of a touch: its id, its type and where it is, in the element's own units.
    /// </summary>
    public class TouchActionEventArgs : System.EventArgs
    {
        public TouchActionEventArgs(long id, TouchActionType type, Point location, bool isInContact)
        {
            Id = id;
            Type = type;
            Location = location;
            IsInContact = isInContact;
        }

        public long Id { get; }

        public TouchActionType Type { get; }

        public Point Location { get; }

        public bool IsInContact { get; }
    }

    /// <summary>
    /// Device independent touch effect: the platform effect exported as "LANBEREX.TouchEffect"
    /// reports each touch of the element through OnTouchAction, which raises TouchAction.
    /// </summary>
    public class TouchEffect : RoutingEffect
    {
        public event TouchActionEventHandler TouchAction;

        public TouchEffect() : base("LANBEREX.TouchEffect")
        {
        }

        /// <summary>
        /// When set, the element keeps getting the touch after it leaves its bounds.
        /// </summary>
        public bool Capture { set; get; }

        public void OnTouchAction(Element element, TouchActionEventArgs args)
        {
            TouchAction?.Invoke(element, args);
        }
    }
}

/*
 * Holds toast text, an integer Duration with no unit fixed here, and a ToastType.
 */
using LANBEREX.IDM.Mobile.Messages;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class ToastableMessage
    {
        public string Message { get; set; }

        public int Duration { get; set; }

        public ToastType Type { get; set; }
    }
}

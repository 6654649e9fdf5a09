/*
 * Four independent bool flags, all false by default: forced keyboard, app sleep, app wake and
 * connectivity unsubscribe.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class UIStateMessage
    {
        public bool ShouldForceShowKeyboard { get; set; }

        public bool AppWillSleep { get; set; }

        public bool AppDidWakeUp { get; set; }

        public bool IsConnectivityUnsubscribe { get; set; }
    }
}

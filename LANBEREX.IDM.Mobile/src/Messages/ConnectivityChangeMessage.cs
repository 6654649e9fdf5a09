/*
 * Carries one IsConnected flag, which is false until it is set.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class ConnectivityChangeMessage
    {
        public bool IsConnected { get; set; }
    }
}

/*
 * Carries an integer ItemId, which is zero when it is never set.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class LoadPreferenceMessage
    {
        public int ItemId { get; set; }
    }
}

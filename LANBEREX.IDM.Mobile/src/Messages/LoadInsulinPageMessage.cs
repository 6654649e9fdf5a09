/*
 * Holds one FromAddMedication flag, which stays false unless it is set.
 */
namespace LANBEREX.IDM.Mobile.Messages
{
    public class LoadInsulinPageMessage
    {
        public bool FromAddMedication { get; set; }
    }
}

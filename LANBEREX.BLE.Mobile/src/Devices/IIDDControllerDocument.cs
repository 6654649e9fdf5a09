/*
 * Stored controller state. The getters expose the last command, fault details, priming, bolus ids,
 * reservoir level and basal state, and each Save or Update method is the write side of one of
 * them.
 */
using LANBEREX.BLE.Mobile.Core.Services;

namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDControllerDocument
    {
        string Command { get; }
        
        string CCPOpCode { get; }

        string CommandState { get; }

        bool IsPrimed { get; }

        int LastBolusId { get; }
        
        string LastBolusUniqueId { get; }
        
        double UnitsRemainingInReservoir { get; }
        
        string SystemFaultType { get; }
        
        int AnnunciationType { get; }
        
        int AnnunciationInstanceId { get; }
        
        string FaultCommand { get; }
        
        string FaultCCPOpCode { get; }
        
        string FaultCommandState { get; }

        /// <summary>
        /// HasActiveBasal can be written both through its setter and through SaveHasActiveBasal.
        /// </summary>
        bool HasActiveBasal { get; set; }

        IIDDControllerAction GetIddCommandAction();

        IDDSystemFaultEventArgs GetIddSystemFaultEvent();

        void SaveIddCommandAction(IIDDControllerAction action);

        void SaveIddSystemFaultEvent(IDDSystemFaultEventArgs faultEvent);

        void SaveIsPrimed(bool isPrimed);

        void SaveLastBolusId(int id);

        void SaveLastBolusUniqueId(string id);

        void SaveHasActiveBasal(bool hasActiveBasal);

        void UpdateUnitsRemainingInReservoir(double unitsRemainingInRes);

        /// <summary>
        /// Takes another document of the same interface as the source of its values.
        /// </summary>
        void LoadFromDocument(IIDDControllerDocument controllerDocument);
    }
}

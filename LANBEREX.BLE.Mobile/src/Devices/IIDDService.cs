/*
 * Persistence and lookup for the insulin pump's records: bolus doses, basal templates, temporary
 * basal state, device lifecycle data and resync snapshots. Most calls take a deviceId string. The
 * async calls all return Task<bool>. The rest are synchronous: setters return bool, and getters
 * return the stored value.
 */
using LANBEREX.BLE.Mobile.Core.Services.DeviceInformationService;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice.ActivityLogging;
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using LANBEREX.BLE.Mobile.Core.Dispatch.Reports;

namespace LANBEREX.BLE.Mobile.Devices {
	public interface IIDDService {

		Task<bool> SaveInsulinEventsAsync(string deviceId, IEnumerable<IDDBolusDose> measures);

		/// <summary>
		/// isActive marks the given template as active or inactive.
		/// </summary>
		Task<bool> UpdateBasalTemplateActiveStatus(IDDTemplate activeTemplates, bool isActive);

		Task<bool> SaveActiveTemporaryBasal(ITBRAdjustment adjustment, string programId = null);

		Task<bool> ClearActiveTemporaryBasal();

		bool HasDevice { get; }

		/// <summary>
		/// Accepts a null amount, matching the nullable getter below.
		/// </summary>
		Task<bool> UpdateRequestedBolus(float? amount);
		float? GetRequestedBolusAmount();
		string GetActiveDeviceId();
		DateTimeOffset GetExpirationDate(string deviceId);
		bool SetExpirationDate(string deviceId, DateTimeOffset expirationDate);
		Task<bool> CreateNewActiveIDD(string osIdentifier, DateTimeOffset expirationDate);
		bool AddHistoryData(string deviceId, IDDOperationLog log);
		bool SetIsFilled(string deviceId, bool isFilled);
		bool GetIsFilled(string deviceId);
		/// <summary>
		/// Fill attempts are counted per device, alongside the filled flag above.
		/// </summary>
		bool SetFillAttemptCount(string deviceId, int count);
		int GetFillAttemptCount(string deviceId);
		/// <summary>
		/// Resync data is stored by kind: active bolus ids, bolus delivery, basal delivery and
		/// status updates.
		/// </summary>
		bool AddBolusIdResyncData(string deviceId, IddActiveBolusIds activeBolusIds);
		bool AddBolusDeliveryResyncData(string deviceId, IddActiveBolusDelivery activeBolusDelivery);
		bool AddBasaldResyncData(string deviceId, IddActiveBasalRateDelivery activeBasalRateDelivery);
		bool AddStatusUpdateResyncData(string deviceId, IddStatusUpdate statusUpdate);
		/// <summary>
		/// Annunciation state is kept either as a single instance id or as a list of reports.
		/// </summary>
		bool SetAnnunciationInstanceId(string deviceId, int annunciationInstanceId);
		bool SetAnnunciationInstances(string deviceId, List<IddAnnunciationReport> reports);
		string GetOsIdentifier(string deviceId);
		bool SetLastConnectDate(string deviceId, DateTimeOffset lastConnect);
		DateTimeOffset GetLastConnectDate(string deviceId);
		bool SetDeviceInfo(string deviceId, DeviceInformation deviceInfo);
		bool SetIsActive(string deviceId, bool isActive);
		bool GetIsActive(string deviceId);
		bool SetDeactivatedTimeStamp(string deviceId, DateTimeOffset deactivateDate);
		/// <summary>
		/// Operational and therapy states come back as int rather than as their byte enums.
		/// </summary>
		int GetOperationalState(string deviceId);
		int GetActiveBolusId(string deviceId);
		int GetCurrentBolusId(string deviceId);
		bool SetCurrentBolusId(string deviceId, int id);
		/// <summary>
		/// Reservoir units are doubles, while the basal amount and the TBR value read back as int.
		/// </summary>
		double GetUnitsRemainingInReservoir(string deviceId);
		bool SetUnitsRemainingInReservoir(string deviceId, double value);
		int GetCurrentBasalAmount(string deviceId);
		int GetTbrAdjustmentValue(string deviceId);
		string GetSerialNumber(string deviceId);
		int GetTherapyState(string deviceId);
		bool ClearDeviceInfo(string deviceId);
		string GetFirmwareVersion(string deviceId);
		/// <summary>
		/// Stores the controller state, so it can be restored after a restart.
		/// </summary>
		bool StoreIddDeviceState(IIDDControllerDocument controllerDocument);
		/// <summary>
		/// Returns the active device document; SaveIddDeviceDocument writes one under an OS
		/// identifier.
		/// </summary>
		IDDDeviceDocument GetActiveIDDDeviceDoc();
		Task<bool> SaveIddDeviceDocument(IDDDeviceDocument deviceDocument, string osIdentifier);
	}
}

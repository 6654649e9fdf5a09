/*
 * Indexes the insulin delivery service characteristics by small integers, zero through eight.
 */
namespace LANBEREX.BLE.Mobile.Core.Services
{
	public enum IDDServiceCharacteristic
	{
		StatusChanged = 0,
		Status = 1,
		AnnunciationStatus = 2,
		Features = 3,
		StatusReaderControlPoint = 4,
		CommandControlPoint = 5,
		CommandData = 6,
		RecordAccessControlPoint = 7,
		HistoryData = 8
	};
}

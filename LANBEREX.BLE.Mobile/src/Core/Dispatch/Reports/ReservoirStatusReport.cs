/*
 * Carries a remaining reservoir amount together with the status and raw bytes it came from.
 */
namespace LANBEREX.BLE.Mobile.Core.Dispatch.Reports
{
    public class ReservoirStatusReport : IddRequestReport
    {
        public double ReservoirRemaining { get; set; }

        public ReservoirStatusReport(double units, IddOperationStatus type, byte[] data)
          : base(type, data)
        {
            ReservoirRemaining = units;
        }
    }
}

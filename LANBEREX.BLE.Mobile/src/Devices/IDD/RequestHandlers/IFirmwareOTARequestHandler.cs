using LANBEREX.BLE.Mobile.Devices.IDD.Enums;
using System.Threading.Tasks;

namespace LANBEREX.BLE.Mobile.Devices.IDD.RequestHandlers
{
    /// <summary>
    /// Firmware update steps: send command codes, then upload the file in chunks.
    /// </summary>
    public interface IFirmwareOTARequestHandler
    {
		/// <summary>
		/// Indicate to the controller a state
		/// </summary>
		/// <param name="code">State code</param>
		/// <returns></returns>
		Task<IddRequestResponse> SendOTACommand (OTACommandCodes code);

		/// <summary>
		/// After receving a command indicating that the pump will accept a FW file, this method locates the file, sends it, then waits for a response
		/// </summary>
		/// <returns>True on success</returns>
		Task<bool> UploadGBLChunks(byte[] file);
    }
}

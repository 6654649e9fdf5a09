using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Camera
{
    /// <summary>
    /// instance that is in charge of requesting permission for camera
    /// </summary>
    public interface ICameraPermissionManager
    {
        /// <summary>
        /// Requests the camera permission asynchronous.
        /// </summary>
        /// <returns></returns>
        Task<bool> RequestCameraPermissionAsync();
    }
}

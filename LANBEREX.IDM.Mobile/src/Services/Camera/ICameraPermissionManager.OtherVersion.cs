/*
 * Requests camera permission and reports whether it was granted.
 */
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.Camera
{
    public interface ICameraPermissionManager
    {
        Task<bool> RequestCameraPermissionAsync();
    }
}

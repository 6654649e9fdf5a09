/*
 * Declares one asynchronous lookup that returns a PhoneDevice.
 */
using System.Threading.Tasks;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    public interface IIdmDeviceService
    {
        Task<PhoneDevice> GetMyPhone();
    }
}

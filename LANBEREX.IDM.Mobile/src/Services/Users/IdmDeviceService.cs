/*
 * Finds the PhoneDevice document for the device the app runs on. If the local repository has none,
 * it refreshes environment data once and retries. The newest matching document by ModifiedOn is
 * used, and its Display is set from its Platform before it is returned.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    public class IdmDeviceService : ServiceBase, IIdmDeviceService
    {
        public IdmDeviceService()
        { }


        public async Task<PhoneDevice> GetMyPhone()
        {
            var phoneDevice = PhoneDevice;
            if (phoneDevice == null)
            {
                // The refresh may store the device document, so the lookup is repeated afterwards.
                await UserProfileService.UpdateEnvironmentData();
                phoneDevice = PhoneDevice;
                if (phoneDevice == null)
                {
                    // Callers must handle this exception when the device is still unregistered
                    // after the refresh.
                    throw new Exception("Please add Phone device before accessing it");
                }
            }
            phoneDevice.Display = phoneDevice.Platform.Value.ToString();

            return phoneDevice;
        }

        private PhoneDevice PhoneDevice
        {
            get
            {
                // Passing Int32.MaxValue as the limit fetches every stored phone device document.
                var myPhoneDevice = Repo.GetAllDocumentsOfType<PhoneDevice>(Int32.MaxValue);
                if (myPhoneDevice == null)
                    return null;

                var phoneDevice = myPhoneDevice.Where(pd => pd.Identifier == SystemInfoService.GetDeviceId());

                if (phoneDevice == null)
                    return null;

                // Several documents can share the device identifier; the newest modification wins,
                // and an empty match yields null.
                var deviceList = phoneDevice.OrderByDescending(pd => pd.ModifiedOn).ToList();

                if (deviceList == null)
                    return null;

                return deviceList.FirstOrDefault();
            }
        }


    }
}

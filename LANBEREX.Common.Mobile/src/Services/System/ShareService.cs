/*
 * Opens the platform share sheet for one file path, titled with the file name.
 */
using System.Threading.Tasks;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using Xamarin.Essentials;

namespace LANBEREX.Common.Mobile.Services.System
{
  public class ShareService: IShareService
  {
    public Task Share(string fileName, string filePath)
    {
      var request = new ShareFileRequest
      {
        Title = fileName,
        File = new ShareFile(filePath)
      };
      return Xamarin.Essentials.Share.RequestAsync(request);
    }
  }
}

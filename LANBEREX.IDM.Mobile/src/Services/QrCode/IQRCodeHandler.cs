/*
 * Declares one asynchronous handler that acts on a scanned QR code string.
 */
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.QrCode
{
    public interface IQRCodeHandler
    {
        Task HandleQRCodeAction(string scannedQRValue);
    }
}

/*
 * Supplies the controller document through a single parameterless method.
 */
namespace LANBEREX.BLE.Mobile.Devices
{
    public interface IIDDControllerDocumentFactory
    {
        IIDDControllerDocument GetControllerDocument();
    }
}

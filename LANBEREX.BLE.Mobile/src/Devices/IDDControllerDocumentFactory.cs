/*
 * Hands out the single controller document given at construction; every GetControllerDocument call
 * returns that same instance, and the factory never creates or replaces one.
 */
using LANBEREX.BLE.Mobile.Core;
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Internal;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDControllerDocumentFactory : IIDDControllerDocumentFactory
    {
        IIDDControllerDocument _currentDocument;
        public IDDControllerDocumentFactory(IIDDControllerDocument controllerDocument)
        {
            _currentDocument = controllerDocument;
        }
        public IIDDControllerDocument GetControllerDocument()
        {
            return _currentDocument;
        }
    }
}

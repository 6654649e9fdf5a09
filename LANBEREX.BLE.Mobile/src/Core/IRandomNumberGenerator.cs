/*
 * Fills the given array in place; its length sets the byte count.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public interface IRandomNumberGenerator
    {
        void GetBytes(byte[] bytes);
    }
}

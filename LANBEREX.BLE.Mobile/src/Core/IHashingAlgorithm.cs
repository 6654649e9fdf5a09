/*
 * Hash function abstraction that returns the digest of data.
 */
namespace LANBEREX.BLE.Mobile.Core
{
    public interface IHashingAlgorithm
    {
        byte[] Digest(byte[] data);
    }
}

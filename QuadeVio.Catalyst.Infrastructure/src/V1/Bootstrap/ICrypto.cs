/*
 * Contract for computing the SHA-256 hash of a byte buffer, returned as a byte array.
 */
namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
    public interface ICrypto
    {
        byte[] GetSHA256Hash(byte[] buffer);
    }
}

/*
 * Declares key generation for database encryption: one method returns a key string and the other
 * returns nothing.
 */
namespace QuadeVio.Catalyst.Domain.Interfaces
{
    public interface IDatabaseEncryption
    {
        string GenerateEncryptionKey();

        void GenerateKey();
    }
}

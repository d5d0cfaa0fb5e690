/*
 * Hashes and verifies passwords, and tells whether a stored value is already hashed.
 */
namespace IxdaLor.ERP.Application.Contracts.Services
{
    public interface IPasswordHasherService
    {
        string Hash(string password);
        bool Verify(string storedHash, string password);
        bool IsHashed(string storedValue);
    }
}

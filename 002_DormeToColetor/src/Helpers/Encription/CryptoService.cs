/*
 * Returns the SHA-256 digest of a string's UTF-8 bytes, always 32 bytes; the hasher is disposed
 * after use.
 */
using System.Security.Cryptography;

namespace DormeTo.Coletor.Helpers.Encription
{
    public static class CryptoService
    {
        public static byte[] GetSHA256(string accSecretValue)
        {
            var data = EncodingService.GetData(accSecretValue);
            using (var sha = SHA256.Create())
            {
                return sha.ComputeHash(data);
            }
        }
    }
}

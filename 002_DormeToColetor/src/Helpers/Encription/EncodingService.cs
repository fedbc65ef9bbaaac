/*
 * Converts a string to its UTF-8 bytes before CryptoService hashes them with SHA-256.
 */
using System.Text;

namespace DormeTo.Coletor.Helpers.Encription
{
    public class EncodingService
    {
        public static byte[] GetData(string accSecretValue)
        {
            return Encoding.UTF8.GetBytes(accSecretValue);
        }
    }
}

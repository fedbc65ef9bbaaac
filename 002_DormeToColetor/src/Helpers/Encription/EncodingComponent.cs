/*
 * Converts a string to its UTF-8 bytes; NetFxCrypto returns these bytes as its result.
 */
using System.Text;

namespace DormeTo.Coletor.Helpers.Encription
{
    public class EncodingComponent
    {
        public static byte[] GetData(string accSecretValue)
        {
            return Encoding.UTF8.GetBytes(accSecretValue);
        }
    }
}

/*
 * Holds fixed settings and two string helpers. Test passes the stored key and message together
 * with the input to NetFxCrypto.GetMd5Hash, which only builds a text and returns its UTF-8 bytes.
 * Test returns those bytes as uppercase hex of exactly MaxLength characters. CreateAKey returns
 * random bytes as Base64.
 */
using System;
using System.Text;
using PCLCrypto;
namespace DormeTo.Coletor.Helpers.Encription
{
    public class CryptoConstants
    {
        public readonly static int Keysize = 128;
        public readonly static int Blocksize = 128;
        public readonly static int ivLength = 16;
        public readonly static string Message = "45425";
        public readonly static string key = "<ENCRYPTION_KEY>";
        public readonly static int MaxLength = 200;
    }
    public static class CryptoComponent
    {

        public static string Test(string plainText, string algorithmName)
        {
            string result;
            byte[] hash = NetFxCrypto.GetMd5Hash(CryptoConstants.key + CryptoConstants.Message, plainText, plainText);
            // BitConverter writes two hex digits per byte and the dashes are removed. Shorter
            // results are padded with '0' and longer ones cut, so the text is always 200 long; 24
            // ASCII characters of built text give 48 digits followed by 152 zeros.
            result = BitConverter.ToString(hash).Replace("-", "").PadRight(CryptoConstants.MaxLength, '0').Substring(0, CryptoConstants.MaxLength);
            return result;
        }

        public static string CreateAKey(int keySize, string algorithmName)
        {
            // keySize is in bits: 128 gives 16 random bytes, which Base64 writes as 24 characters.
            byte[] keyMaterial = WinRTCrypto.CryptographicBuffer.GenerateRandom(keySize / 8);
            return Convert.ToBase64String(keyMaterial);
        }
    }

    public static class NetFxCrypto
    {
        /// <summary>
        /// Returns UTF-8 bytes, not a digest. The text is value, the length of value, key and
        /// baseString, and that group is appended three times; value "ab" starts with "ab2", then
        /// key, then baseString. A null value throws at value.Length.
        /// </summary>
        public static byte[] GetMd5Hash(string key, string value, string baseString)
        {
            StringBuilder str = new StringBuilder();
            str.AppendFormat("{0}", value);
            str.AppendFormat("{0}", value.Length);
            str.AppendFormat("{0}", key);
            str.AppendFormat("{0}", baseString);
            str.AppendFormat("{0}", value);
            str.AppendFormat("{0}", value.Length);
            str.AppendFormat("{0}", key);
            str.AppendFormat("{0}", baseString);
            str.AppendFormat("{0}", value);
            str.AppendFormat("{0}", value.Length);
            str.AppendFormat("{0}", key);
            str.AppendFormat("{0}", baseString);

            var data = EncodingComponent.GetData(str.ToString());
            return data;
        }
    }
}

/*
 * Conversion helpers for the service protocol: base64 to and from UTF-8 text, bytes and images;
 * hex encoding for keys and IVs; and random letter secrets.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    internal static class Utils
    {
        private const char Alphabet = 'a';
        /// <summary>
        /// Holds 52 letters: 'a' plus 0..25 gives lowercase, and subtracting 32 shifts each one to
        /// uppercase 'A'..'Z'.
        /// </summary>
        private static char[] alphabet = Enumerable.Range(0, 26).Select(i => (char)(Alphabet + i)).Concat(Enumerable.Range(0, 26).Select(i => (char)(Alphabet + i - 32))).ToArray();

        public static string FromBase64(string value)
        {
            var bytes = System.Convert.FromBase64String(value);
            return Encoding.UTF8.GetString(bytes);
        }

        public static byte[] FromBase64String(string value)
        {
            return System.Convert.FromBase64String(value);
        }

        public static string ToBase64(string value)
        {
            return ToBase64(Encoding.UTF8.GetBytes(value));
        }

        public static string ToBase64(Image value)
        {
            using (var stream = new MemoryStream())
            {
                // Saves in the image's own format, so the bytes keep the source encoding.
                value.Save(stream, value.RawFormat);
                return ToBase64(stream.ToArray());
            }
        }

        public static string ToBase64(byte[] value)
        {
            return System.Convert.ToBase64String(value);
        }

        public static Image ToImage(string base64)
        {
            var bytes = System.Convert.FromBase64String(base64);
            // The stream is left open because an Image created with Image.FromStream needs its
            // stream for as long as the image lives.
            return Image.FromStream(new MemoryStream(bytes, 0, bytes.Length));
        }

        /// <summary>
        /// Each character comes from a new 4-byte random number taken modulo 52. All letters are
        /// ASCII, so the UTF-8 result has exactly length bytes, and a length of 0 or less gives an
        /// empty array.
        /// </summary>
        public static byte[] CreateSecret(int length)
        {
            var secret = new StringBuilder();
            using (var rng = new RNGCryptoServiceProvider())
            {
                var intBuffer = new byte[4];
                while (length-- > 0)
                {
                    rng.GetBytes(intBuffer);
                    var random = System.BitConverter.ToUInt32(intBuffer, 0);
                    secret.Append(alphabet[random % alphabet.Length]);
                }
            }
            return Encoding.UTF8.GetBytes(secret.ToString());
        }

        public static string ToHex(byte[] value)
        {
            if (value == null)
            {
                return null;
            }
            // BitConverter gives text such as "0A-FF"; removing the dashes gives uppercase "0AFF".
            return System.BitConverter.ToString(value).Replace("-", "");
        }

        public static byte[] FromHex(string value)
        {
            if (value == null)
            {
                throw new System.ArgumentNullException(nameof(value));
            }
            // Reads the two characters at each even index as one hex byte, so "0AFF" becomes 0x0A,
            // 0xFF.
            return Enumerable.Range(0, value.Length)
                 .Where(x => x % 2 == 0)
                 .Select(x => System.Convert.ToByte(value.Substring(x, 2), 16))
                 .ToArray();
        }
    }
}

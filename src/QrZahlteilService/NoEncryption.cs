/*
 * Implements the encryption interface with no cipher: Encrypt and Decrypt only convert text to and
 * from UTF-8 bytes, so decrypting an encrypted string returns it unchanged, and Secret and IV are
 * never assigned and stay null.
 */
using System.Text;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    /// <summary>
    ///     Speichert eine unverschlüsselte Kodierzeile.
    /// </summary>
    internal class NoEncryption : IEncryption
    {
        private static readonly Encoding Encoding = Encoding.UTF8;

        public byte[] Secret { get; }

        public byte[] IV { get; }

        public byte[] Encrypt(string value)
        {
            return Encoding.GetBytes(value);
        }

        public string Decrypt(byte[] value)
        {
            return Encoding.GetString(value);
        }
    }
}

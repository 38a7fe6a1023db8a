using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    internal class AesEncryption : IEncryption
    {
        public AesEncryption(byte[] secret, byte[] iv)
        {
            // Accepts aes arrays of 32 or 256 bytes, but AES itself only allows 32 bytes here, so
            // a 256-byte array fails when the aes is assigned.
            if (!new[] { 32, 256 }.Contains(secret.Length))
                throw new ArgumentOutOfRangeException(nameof(secret));
            // AES uses a 16-byte block, so the IV must be exactly 16 bytes.
            if (!new[] { 16 }.Contains(iv.Length))
                throw new ArgumentOutOfRangeException(nameof(iv));

            Secret = secret;
            IV = iv;
        }

        public byte[] Secret { get; }

        public byte[] IV { get; }

        /// <exception cref="ArgumentNullException"><paramref name="value"/> null.</exception>
        public byte[] Encrypt(string value)
        {
            // An empty string is rejected with ArgumentNullException as well.
            if (value == null || value.Length <= 0)
                throw new ArgumentNullException(nameof(value));

            using (Aes aesAlg = CreateCryptAlgo())
            {
                ICryptoTransform encryptor = aesAlg.CreateEncryptor(aesAlg.Key, aesAlg.IV);
                using (var msEncrypt = new MemoryStream())
                {
                    // The writer and crypto stream must be disposed before ToArray so that the
                    // final padded block is written.
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(value);
                    }
                    // The output is ciphertext only; the IV is not prepended, so decryption needs
                    // the same IV.
                    return msEncrypt.ToArray();
                }
            }
        }

        public string Decrypt(byte[] value)
        {
            // Create an Aes object
            // with the specified aes and IV.
            using (Aes aesAlg = CreateCryptAlgo())
            {
                // Create a decryptor to perform the stream transform.
                ICryptoTransform decryptor = aesAlg.CreateDecryptor(aesAlg.Key, aesAlg.IV);

                // Create the streams used for decryption.
                using (var msDecrypt = new MemoryStream(value))
                {
                    // Wrong key, wrong IV or corrupt data raise a CryptographicException on
                    // padding while reading.
                    using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))

                    using (var srDecrypt = new StreamReader(csDecrypt))
                    {
                        // Read the decrypted bytes from the decrypting stream
                        // and place them in a string.
                        return srDecrypt.ReadToEnd();
                    }
                }
            }
        }

        private Aes CreateCryptAlgo()
        {
            var aes = Aes.Create();
            aes.Key = Secret;
            aes.IV = IV;
            // CBC with PKCS7 padding must match on both sides; changing it breaks existing
            // ciphertexts.
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            return aes;
        }
    }
}

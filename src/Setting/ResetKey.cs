/*
 * Produces and reads reset keys. Generate formats a date seven days ahead as yyyy-MM-dd, wraps it
 * in a small JSON container, AES-encrypts it with a fixed key and IV, and Base64-encodes the
 * result. TryDecodeExpiration reverses these steps and yields the date. On empty input, bad
 * encoding, failed decryption or an unparsable date, it yields DateTime.MinValue and false.
 */
using System;
using System.Text;
using Newtonsoft.Json;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    internal class ResetKey
    {
        private readonly AesEncryption _crypt;
        private const string DatetimeFormat = "yyyy-MM-dd";

        public ResetKey()
        {
            byte[] key = Encoding.UTF8.GetBytes("REPLACE_WITH_32_CHARACTER_KEY___");
            byte[] iv = Encoding.UTF8.GetBytes("REPLACE_WITH_IV_");
            _crypt = new AesEncryption(key, iv);
        }

        /// <summary>
        /// Creates a Base64 + AES encrypted expiration date
        /// </summary>
        public string Generate()
        {
            DateTime weekLaterDate = DateTime.Now.AddDays(7);
            // Only the day is kept; the format drops the time of day.
            string contentText = JsonConvert.SerializeObject(new DataContainer<string>(weekLaterDate.ToString(DatetimeFormat)), Formatting.None);
            return Utils.ToBase64(_crypt.Encrypt(contentText));
        }

        /// <summary>
        /// Tries to decrypt and convert the string into a DateTime. Returns false if invalid.
        /// </summary>
        public bool TryDecodeExpiration(string encrypted, out DateTime value)
        {
            if (string.IsNullOrEmpty(encrypted))
            {
                value = DateTime.MinValue;
                return false;
            }

            try
            {
                // Any exception from Base64 decoding, decryption or JSON parsing is caught below
                // and turned into a false result.
                dynamic resetData = JsonConvert.DeserializeObject(_crypt.Decrypt(Utils.FromBase64String(encrypted)));
                DateTime date;
                // AssumeLocal keeps the parsed date in local time, matching the DateTime.Now used
                // by Generate.
                if (!DateTime.TryParseExact(resetData.value, DatetimeFormat, null,
                    System.Globalization.DateTimeStyles.AssumeLocal,
                    out date))
                {
                    value = DateTime.MinValue;
                    return false;
                }
                value = date;
                return true;
            }
            catch
            {
                value = DateTime.MinValue;
                return false;
            }
        }
    }
}

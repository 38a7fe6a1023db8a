using System;
using System.Security.Cryptography;
using System.Text;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    /// <summary>
    /// Generates a constant string based on the username. Domain and user are hashed.
    /// </summary>
    internal class HashedDomainUsernameProvider : IValueProvider
    {
        public const string Key = "hashedDomainUsername";

        public bool IsEditable => false;

        public void Refresh()
        {
        }

        public string Get()
        {
            return Hash(Environment.UserDomainName + @"\" + Environment.UserName);
        }

        public void Set(string unformatted)
        {
            throw new InvalidOperationException(@"The value of this provider cannot be set.");
        }

        private string Hash(string value)
        {
            using (var md5 = MD5.Create())
            {
                var hash = md5.ComputeHash(Encoding.UTF8.GetBytes(value));

                var sb = new StringBuilder();
                for (var i = 0; i < hash.Length; i++)
                {
                    // Each byte becomes two lowercase hex digits, so the result is always 32
                    // characters long.
                    sb.Append(hash[i].ToString(@"x2"));
                }

                return sb.ToString();
            }
        }
    }
}

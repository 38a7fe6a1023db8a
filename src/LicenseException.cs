using System;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// A licence or key provider failed.
    /// </summary>
    internal class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}

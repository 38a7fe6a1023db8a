/*
 * Carries the non-null scanner name, decoded from base64, for the ScannerConnected event.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    internal class ScannerConnectedEventArgs
    {
        public string ScannerName { get; }

        public ScannerConnectedEventArgs(string scannerName)
        {
            ScannerName = scannerName ?? throw new ArgumentNullException(nameof(scannerName));
        }
    }
}

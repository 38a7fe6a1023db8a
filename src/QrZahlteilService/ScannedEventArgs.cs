/*
 * Wraps one non-null ScannedData for the Scanned event.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    internal class ScannedEventArgs : EventArgs
    {
        public ScannedData Data { get; }

        public ScannedEventArgs(ScannedData data)
        {
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }
    }
}

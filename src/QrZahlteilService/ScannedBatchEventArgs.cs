using System;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    /// <summary>
    ///     Beinhaltet eine liste abstrakter gescannter Codes.
    /// </summary>
    internal class ScannedBatchEventArgs : EventArgs
    {
        /// <summary>
        ///     Die gescannten Daten.
        /// </summary>
        public ScannedData[] Data { get;}

        /// <param name="data">Die gescannten Daten.</param>
        /// <exception cref="ArgumentNullException"><paramref name="data"/> null.</exception>
        public ScannedBatchEventArgs(ScannedData[] data)
        {
            // The array is kept by reference and not copied.
            Data = data ?? throw new ArgumentNullException(nameof(data));
        }
    }
}

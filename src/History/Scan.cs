/*
 * Records one scan. Its type and time are fixed at construction, while the debtor address can be
 * attached afterwards and may stay null.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.History
{
    internal class Scan
    {
        public ScannedType Type { get; }

        public DateTime ScannedAt { get; }

        public SwissQrBillAddress DebtorAddress { get; set; }

        public Scan(ScannedType type, DateTime scannedAt)
        {
            Type = type;
            ScannedAt = scannedAt;
        }

        public override string ToString()
        {
            return $"{Type}, {ScannedAt}";
        }
    }
}

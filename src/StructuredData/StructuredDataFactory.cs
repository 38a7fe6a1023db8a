/*
 * Picks the structured view for a scan by its type: QR codes and coding lines each get their own
 * subclass, and any other type throws ArgumentOutOfRangeException.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.StructuredData
{
    public static class StructuredDataFactory
    {
        public static StructuredData Create(ScannedData data)
        {
            switch (data.Type)
            {
                case ScannedType.QrCode:
                    return new QrDataStructured(data);
                case ScannedType.Kodierzeile:
                    return new KodierzeileStructured(data);
            }

            throw new ArgumentOutOfRangeException();
        }
    }
}

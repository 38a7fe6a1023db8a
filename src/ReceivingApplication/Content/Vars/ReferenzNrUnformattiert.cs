/*
 * Template variable giving the reference number, read through QrDataStructured for parsable Swiss
 * QR bills and through Kodierzeile otherwise. A null reference yields an empty value and false,
 * while an empty reference still returns true.
 */
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class ReferenzNrUnformattiert : IVariable
    {
        public string Name { get; } = @"ReferenzNrUnformattiert";

        public bool Eval(string text, out string value)
        {
            string reference = QrDataStructured.IsParsableSwissQrBill(text) ? 
                new QrDataStructured(text).GetReferenzNrOrNull() : 
                new Kodierzeile(text).GetReferenzNrOrNull();
            value = reference ?? string.Empty;
            return reference != null;
        }
    }
}

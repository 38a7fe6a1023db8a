/*
 * Template variable giving the creditor street without house number from a Swiss QR bill. Text
 * that is not a parsable bill, or a bill without a creditor, yields empty and false. Otherwise the
 * helper's result is passed on as returned, with no null-to-empty step.
 */
using Codecrete.SwissQRBill.Generator;
using RenraNex.QrZahlteilScanner.WinUi.History;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class KreditorStrasseOhneNr
        : IVariable
    {
        public string Name => @"KreditorStrasseOhneNr";

        public bool Eval(string text, out string value)
        {
            if (!QrDataStructured.IsParsableSwissQrBill(text))
            {
                value = string.Empty;
                return false;
            }

            var qrBill = QRBill.DecodeQrCodeText(text);
            if (qrBill.Creditor == null)
            {
                value = string.Empty;
                return false;
            }
            value = SwissQrBillAddress.GetStreetWithoutNumber(qrBill.Creditor);
            return true;
        }
    }
}

/*
 * Template variable giving the creditor house number from a Swiss QR bill via
 * SwissQrBillAddress.GetStreetNumber. Text that is not a parsable bill, or a bill without a
 * creditor, yields empty and false. A creditor without a number yields empty but true.
 */
using Codecrete.SwissQRBill.Generator;
using RenraNex.QrZahlteilScanner.WinUi.History;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class KreditorStrasseNr 
        : IVariable
    {
        public string Name => @"KreditorStrasseNr";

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
            value = SwissQrBillAddress.GetStreetNumber(qrBill.Creditor) ?? string.Empty;
            return true;
        }
    }
}

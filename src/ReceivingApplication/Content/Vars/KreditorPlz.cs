/*
 * Template variable giving the creditor postal code from a Swiss QR bill via
 * SwissQrBillAddress.GetZip. Text that is not a parsable bill, or a bill without a creditor,
 * yields empty and false. A creditor without a postal code yields empty but true.
 */
using Codecrete.SwissQRBill.Generator;
using RenraNex.QrZahlteilScanner.WinUi.History;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class KreditorPlz
        : IVariable
    {
        public string Name => @"KreditorPlz";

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
            value = SwissQrBillAddress.GetZip(qrBill.Creditor) ?? string.Empty;
            return true;
        }
    }
}

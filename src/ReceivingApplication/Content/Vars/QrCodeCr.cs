/*
 * Template variable returning the scanned text with its line breaks converted by
 * LinebreakNormalizer.ToCr; it always succeeds.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class QrCodeCr : IVariable
    {
        public string Name { get; } = @"QrCodeCr";

        public bool Eval(string text, out string value)
        {
            value = LinebreakNormalizer.ToCr(text);
            return true;
        }
    }
}

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    /// <summary>
    ///     Konvertiert die Kodierzeile in ein CrLf formatiertes Format.
    /// </summary>
    internal class QrCodeCrLf : IVariable
    {
        public string Name { get; } = @"QrCodeCrLf";

        public bool Eval(string text, out string value)
        {
            // Converts all line breaks of the scanned text to Environment.NewLine.
            value = LinebreakNormalizer.ToNewLine(text);
            return true;
        }
    }
}

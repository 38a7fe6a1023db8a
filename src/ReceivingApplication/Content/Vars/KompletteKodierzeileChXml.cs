/*
 * Because the inner StringBuilder ends each element with Environment.NewLine, replacing that exact
 * sequence joins the five Text elements into a single line. Eval always returns true.
 */
namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    /// <summary>
    ///     Entspricht <see cref="KompletteKodierzeileChXmlLf" /> und entfernt alle CR-LF.
    /// </summary>
    internal class KompletteKodierzeileChXml : IVariable
    {
        public string Name { get; } = @"KompletteKodierzeileChXml";

        public bool Eval(string text, out string value)
        {
            new KompletteKodierzeileChXmlLf().Eval(text, out value);
            value = value.Replace(System.Environment.NewLine, string.Empty);
            return true;
        }
    }
}

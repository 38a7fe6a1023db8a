using System;
using System.Linq;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content
{
    /// <summary>
    ///     Findet die Variable zu einem Namen, z.B. QrCodeRaw, und wertet sie aus.
    /// </summary>
    internal class VariableResolver
    {
        /// <summary>
        /// Every variable of Content.Vars; names are matched exactly, case included.
        /// </summary>
        private static IVariable[] CreateVariables() => new IVariable[]
        {
            new BetragMitKommaOderLeer(),
            new BetragMitPunkt(),
            new BetragMitPunktOderLeer(),
            new BusProMacroName(),
            new Cr(),
            new KompletteKodierzeileChXml(),
            new KompletteKodierzeileChXmlLf(),
            new KompletteKodierzeileOhneLeerzeichen(),
            new KompletteKodierzeileRaw(),
            new KreditorOrt(),
            new KreditorPlz(),
            new KreditorStrasseNr(),
            new KreditorStrasseOhneNr(),
            new Lf(),
            new QrCodeCr(),
            new QrCodeCrLf(),
            new QrCodeQrChXml(),
            new QrCodeQrChXmlVari1(),
            new QrCodeRaw(),
            new ReferenzNrUnformattiert(),
            new TeilnehmerNrFormattiert(),
            new TeilnehmerNrUnformattiert()
        };

        public bool IsKnown(string name)
        {
            return Find(name) != null;
        }

        /// <summary>
        /// Returns false for an unknown variable, when the variable yields no value for this
        /// text, or when it throws on it (e.g. a coding-line variable on too short a text).
        /// </summary>
        public bool Resolve(Variable variable, string text, out string value)
        {
            if (variable == null)
                throw new ArgumentNullException(nameof(variable));

            value = null;
            var found = Find(variable.Name);
            if (found == null)
                return false;

            try
            {
                return found.Eval(text, out value);
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        private static IVariable Find(string name)
        {
            return CreateVariables().FirstOrDefault(o => string.Equals(o.Name, name, StringComparison.Ordinal));
        }
    }
}

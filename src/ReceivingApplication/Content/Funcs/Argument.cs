using System;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs
{
    /// <summary>
    ///     Ein Funktions-Parameter. Z.B. parameter1 aus Function(parameter1).
    /// </summary>
    internal class Argument
    {
        /// <summary>
        ///     Value wie es im Template steht.
        /// </summary>
        public string Raw { get; }

        /// <summary>
        ///     Zu benutzender Wert. D.h. das evtl. Apostroph Zeichen weggefiltert wurde.
        /// </summary>
        public string Value { get; }

        /// <exception cref="ArgumentNullException"><paramref name="raw"/> null.</exception>
        public Argument(string raw)
        {
            Raw = raw ?? throw new ArgumentNullException(nameof(raw));
            // Strips surrounding whitespace, then leading and trailing apostrophes, e.g. 'yyyy'
            // becomes yyyy. Whitespace inside the apostrophes is kept.
            Value = Raw.Trim().Trim('\'');
        }

        public override string ToString() => Value;
    }
}

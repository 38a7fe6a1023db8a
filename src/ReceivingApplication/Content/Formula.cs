using System;
using System.Linq;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content
{
    /// <summary>
    ///     Ein Funktionsaufruf aus der Konfiguration. Z.B. Zeile(3) oder Datum(0,'dd.MM.yyyy').
    /// </summary>
    internal class Formula : IContent
    {
        /// <summary>
        ///     Der Funktionsaufruf wie er in der Konfiguration steht.
        /// </summary>
        private readonly string _text;

        /// <exception cref="ArgumentNullException"><paramref name="text"/> null.</exception>
        public Formula(string text)
        {
            _text = text ?? throw new ArgumentNullException(nameof(text));
        }

        /// <summary>
        /// Parses on every call and uses new function instances, so Datum counts from today.
        /// Returns false for text that is no function call, for an unknown function name and
        /// when the function throws (e.g. a missing argument or a line that does not exist).
        /// </summary>
        public bool Resolve(string text, out string value)
        {
            value = null;
            try
            {
                var parsed = FunctionParser.Parse(_text);
                if (parsed == null)
                    return false;

                var function = CreateFunctions()
                    .FirstOrDefault(o => string.Equals(o.Name, parsed.Name.Trim(), StringComparison.Ordinal));
                if (function == null)
                    return false;

                value = function.Eval(text, parsed.Parameter);
                return true;
            }
            catch (Exception)
            {
                value = null;
                return false;
            }
        }

        private static IFunction[] CreateFunctions() => new IFunction[]
        {
            new Datum(),
            new QrCodeMaxLines(),
            new Zeile()
        };

        public override string ToString() => _text;
    }
}

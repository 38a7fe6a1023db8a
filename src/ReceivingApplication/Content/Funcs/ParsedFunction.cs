using System;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs
{
    /// <summary>
    ///     Eine geparste Function. Z.B. Zeile(0).
    /// </summary>
    internal class ParsedFunction
    {
        /// <summary>
        ///     Name des Funktion z.B. Zeile
        /// </summary>
        public string Name { get; }
        /// <summary>
        ///     Parameter der Funktion z.B. 0
        /// </summary>
        public Argument[] Parameter { get; }

        /// <exception cref="ArgumentNullException"><paramref name="name"/> null.</exception>
        /// <exception cref="ArgumentNullException"><paramref name="parameter"/> null.</exception>
        public ParsedFunction(string name, Argument[] parameter)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
            Parameter = parameter ?? throw new ArgumentNullException(nameof(parameter));
        }

        /// <summary>
        /// Joins the apostrophe-stripped values, so the result may differ from the template text.
        /// </summary>
        public override string ToString() => 
            Name + "(" + string.Join(@",", Parameter.Select(o => o.Value)) + @")";
    }
}

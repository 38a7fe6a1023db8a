using System;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content
{
    /// <summary>
    ///     Ein Variablen-Platzhalter. Z.B. {$MyVariableName}
    /// </summary>
    internal class Variable : IContent
    {
        /// <exception cref="ArgumentNullException"><paramref name="name"/> null.</exception>
        public Variable(string name)
        {
            Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        /// <summary>
        ///     Der Name der Variable z.B. MyVariableName
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Delegates to a new VariableResolver on every call, so no state is kept between
        /// resolutions of the same placeholder.
        /// </summary>
        public bool Resolve(string text, out string value)
        {
            return new VariableResolver().Resolve(this, text, out value);
        }

        /// <summary>
        /// Returns only the bare name, without the surrounding placeholder syntax.
        /// </summary>
        public override string ToString() => Name;
    }
}

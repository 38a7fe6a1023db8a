/*
 * Supplies an empty string as its value, has nothing to refresh and rejects writes with
 * InvalidOperationException; MergedSettings falls back to it when no identification provider is
 * configured.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    /// <summary>
    /// Always provides an empty value.
    /// </summary>
    internal class EmptyProvider : IValueProvider
    {
        public const string Key = "empty";

        public bool IsEditable => false;

        public void Refresh()
        {
        }

        public string Get()
        {
            return string.Empty;
        }

        public void Set(string unformatted)
        {
            throw new InvalidOperationException(@"The value of this provider cannot be set.");
        }
    }
}

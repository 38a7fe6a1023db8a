using System;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// Hotkey modifiers with the values RegisterHotKey expects; stored as numbers in settings.json.
    /// </summary>
    [Flags]
    public enum KeyModifiers
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8
    }
}

/*
 * Maps a config type name from the XML to ConfigType by exact, case-sensitive match with the enum
 * member names. Any other text, null included, throws ArgumentException.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication
{
	internal static class ConfigTypeHelper
    {
        internal static ConfigType FromKey(string key)
        {
            switch(key)
            {
                case nameof(ConfigType.Kodierzeile): return ConfigType.Kodierzeile;
                case nameof(ConfigType.SwissQrBill): return ConfigType.SwissQrBill;
            }
            throw new ArgumentException(key + " unknown");
        }
	}
}

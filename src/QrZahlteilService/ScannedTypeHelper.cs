/*
 * Translates between the service's scan type strings and ScannedType, in both directions.
 */
using System.Collections.Generic;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    internal static class ScannedTypeHelper
    {
        private static Dictionary<string, ScannedType> Mapping = new Dictionary<string, ScannedType>
        {
            { "", ScannedType.Unknown },
            { "qr-code", ScannedType.QrCode },
            { "kodierzeile", ScannedType.Kodierzeile }
        };

        public static ScannedType Convert(string serviceType)
        {
            // Unrecognized strings map to Unknown, just as the empty string does.
            if (!Mapping.ContainsKey(serviceType)) return ScannedType.Unknown;

            return Mapping[serviceType];
        }

        /// <summary>
        /// Reverse lookup: Unknown gives the empty string, and any type missing from Mapping
        /// throws.
        /// </summary>
        public static string FromType(ScannedType type)
        {
            foreach (var pair in Mapping)
            {
                if (pair.Value == type)
                {
                    return pair.Key;
                }
            }

            throw new QrZahlteilServiceApiException($"Unknown scanned type: {type}");
        }
    }
}

/*
 * Maps PictureFormat values to the string keys sent in the register request, with NoPictures
 * mapped to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    internal static class PictureFormatHelper
    {
        private static readonly Dictionary<PictureFormat, string> Mapping = new Dictionary<PictureFormat, string>
        {
            { PictureFormat.NoPictures, null },
            { PictureFormat.SeparatePictures, "separate-pictures" },
            { PictureFormat.Pdf, "pdf" }
        };

        public static string ToKey(PictureFormat value)
        {
            // Throws KeyNotFoundException for any value that is not listed in Mapping.
            return Mapping[value];
        }

        public static PictureFormat FromKey(string value)
        {
            // Single throws unless exactly one entry matches; a null key gives NoPictures.
            return Mapping.Single(o => o.Value == value).Key;
        }
    }
}

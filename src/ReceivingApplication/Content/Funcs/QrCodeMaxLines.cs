/*
 * Template function that limits scanned text to a number of lines and rewrites its line breaks.
 * The first argument is the line count handed to LinebreakNormalizer.ToMaxLines. The second picks
 * the terminator: the resource words for CR-LF and CR select the matching normalizer call, and any
 * other value is inserted literally as the separator string.
 */
using System;
using static System.StringComparison;
using RenraNex.QrZahlteilScanner.WinUi.Properties;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs
{
    internal class QrCodeMaxLines : IFunction
    {
        public string Name { get; } = Resources.XmlFunctionNameQrCodeMaxLines;

        public string Eval(string text, Argument[] args)
        {
            var maxLines = int.Parse(args[0].Value);
            var newText = LinebreakNormalizer.ToMaxLines(text, maxLines);

            switch (GetLineTerminator(args[1].Value))
            {
                case LineTermination.CrLf:
                    return LinebreakNormalizer.ToNewLine(newText);
                case LineTermination.Cr:
                    return LinebreakNormalizer.ToCr(newText);
                case LineTermination.String:
                    return LinebreakNormalizer.ConvertTo(newText, args[1].Value);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private LineTermination GetLineTerminator(string value)
        {
            // Compared case-insensitively, so the resource words match in any letter case; every
            // other value becomes a literal separator.
            if (string.Equals(Resources.TextCrLf, value, OrdinalIgnoreCase)) 
                return LineTermination.CrLf;
            if (string.Equals(Resources.TextCr, value, OrdinalIgnoreCase)) 
                return LineTermination.Cr;
            
            return LineTermination.String;
        }

        private enum LineTermination
        {
            CrLf,
            Cr,
            String
        }
    }
}

/*
 * Template function that returns one line of the scanned text by zero-based index after
 * LinebreakNormalizer splits it.
 */
using System;
using RenraNex.QrZahlteilScanner.WinUi.Properties;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Funcs
{
    internal class Zeile : IFunction
    {
        public string Name { get; } = Resources.XmlFunctionNameLine;

        public string Eval(string text, Argument[] args)
        {
            var lineNr = int.Parse(args[0].Value);
            var split = LinebreakNormalizer.Split(text);
            // An index equal to or beyond the line count throws with both numbers in the message.
            if (split.Length <= lineNr)
                throw new Exception(string.Format(Resources.ExWrongLineSearched, split.Length, lineNr));

            return split[lineNr];
        }
    }
}

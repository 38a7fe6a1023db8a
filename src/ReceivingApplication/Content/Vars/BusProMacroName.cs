/*
 * Template variable mapping a coding line's document type to a macro name. An ESR line whose
 * BelegArt is in the first list gives ESRZahlung, and one in the plus list gives ESRPlusZahlung.
 * Any other line gives an empty string, and Eval returns true in all cases.
 */
using System;
using System.Linq;
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class BusProMacroName
        : IVariable
    {
        public string Name { get; } = @"BusProMacroName";

        public bool Eval(string text, out string value)
        {
            var line = new Kodierzeile(text);
            if (line.IsEsr())
            {
                string[] esr = {@"11", @"15", @"21", @"25", @"26"};
                string[] esrPlus = {@"15+", @"21+", @"25+", @"26+"};

                if (esr.Contains(line.BelegArt))
                {
                    value = @"ESRZahlung";
                    return true;
                }
                if (esrPlus.Contains(line.BelegArt))
                {
                    value = @"ESRPlusZahlung";
                    return true;
                }                
            }

            value = string.Empty;
            return true;
        }
    }
}

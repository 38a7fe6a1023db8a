/*
 * Template variable that turns a line-based QR code into a nested SONPO XML string. Eval cuts the
 * text to 35 lines with LinebreakNormalizer.ToMaxLines and splits it into entries. ToXml then maps
 * entries 0 to 33 by position onto fixed element names. The document's InnerXml is finally passed
 * through Encode, which Vari1 shares.
 */
using System.Collections.Generic;
using System.Xml;
using RenraNex.QrZahlteilScanner.WinUi.Properties;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    internal class QrCodeQrChXml : IVariable
    {
        public string Name { get; } = @"QrCodeQrChXml";

        public bool Eval(string text, out string value)
        {
            // ToXml reads up to entry 33, so the split must deliver at least 34 entries or the
            // array access throws.
            value = Encode(ToXml(LinebreakNormalizer.Split(LinebreakNormalizer.ToMaxLines(text, 35))).InnerXml);
            return true;
        }

        private XmlDocument ToXml(string[] lines)
        {
            // No XML declaration is appended, so InnerXml starts directly with the SONPO element.
            var document = new XmlDocument();
            
            var root = document.CreateElement(@"SONPO");
            document.AppendChild(root);

            var sonpoFlh = document.CreateElement(@"Sonpo_FLH");
            root.AppendChild(sonpoFlh);
            // Every value is placed purely by its position: shifting the input by one line moves
            // each value into its neighbour's element.
            sonpoFlh.AppendChild(CreateElement(document, @"PR_ID", lines[0]));
            sonpoFlh.AppendChild(CreateElement(document, @"VERSION_KEY", lines[1]));
            sonpoFlh.AppendChild(CreateElement(document, @"BELEG_ART_CODE", lines[2]));

            var sonpoFlt = document.CreateElement(@"Sonpo_FLT");
            root.AppendChild(sonpoFlt);
            sonpoFlt.AppendChild(CreateElement(document, @"BAR_CODE", lines[3]));

            var sonpoFlhpl = document.CreateElement(@"Sonpo_FLHPL");
            // Sonpo_FLHPL is appended to Sonpo_FLT, not to the root, so BAR_CODE and these seven
            // fields share one parent group.
            sonpoFlt.AppendChild(sonpoFlhpl);
            sonpoFlhpl.AppendChild(CreateElement(document, @"DR_TYP", lines[4]));
            sonpoFlhpl.AppendChild(CreateElement(document, @"BELEG_TYP_ID", lines[5]));
            sonpoFlhpl.AppendChild(CreateElement(document, @"DR_REF", lines[6]));
            sonpoFlhpl.AppendChild(CreateElement(document, @"VERZEICHNIS_KEY", lines[7]));
            sonpoFlhpl.AppendChild(CreateElement(document, @"VTRANS_KEY", lines[8]));
            sonpoFlhpl.AppendChild(CreateElement(document, @"BELEG_KEY_FALL", lines[9]));
            sonpoFlhpl.AppendChild(CreateElement(document, @"BELEG_KEY_NACH", lines[10]));

            var sonpoFlpl = document.CreateElement(@"Sonpo_FLPL");
            root.AppendChild(sonpoFlpl);
            // Sonpo_FLHPL, Sonpo_FLPL and Sonpo_FLDVZ use the same seven element names in the same
            // order. They are filled from entries 4 to 10, 11 to 17 and 20 to 26.
            sonpoFlpl.AppendChild(CreateElement(document, @"DR_TYP", lines[11]));
            sonpoFlpl.AppendChild(CreateElement(document, @"BELEG_TYP_ID", lines[12]));
            sonpoFlpl.AppendChild(CreateElement(document, @"DR_REF", lines[13]));
            sonpoFlpl.AppendChild(CreateElement(document, @"VERZEICHNIS_KEY", lines[14]));
            sonpoFlpl.AppendChild(CreateElement(document, @"VTRANS_KEY", lines[15]));
            sonpoFlpl.AppendChild(CreateElement(document, @"BELEG_KEY_FALL", lines[16]));
            sonpoFlpl.AppendChild(CreateElement(document, @"BELEG_KEY_NACH", lines[17]));

            var sonpoFldt = document.CreateElement(@"Sonpo_FLDT");
            root.AppendChild(sonpoFldt);
            sonpoFldt.AppendChild(CreateElement(document, @"BN_KEY_ADD", lines[18]));
            sonpoFldt.AppendChild(CreateElement(document, @"BN_KEY_FKT", lines[19]));

            var sonpoFldvz = document.CreateElement(@"Sonpo_FLDVZ");
            root.AppendChild(sonpoFldvz);
            sonpoFldvz.AppendChild(CreateElement(document, @"DR_TYP", lines[20]));
            sonpoFldvz.AppendChild(CreateElement(document, @"BELEG_TYP_ID", lines[21]));
            sonpoFldvz.AppendChild(CreateElement(document, @"DR_REF", lines[22]));
            sonpoFldvz.AppendChild(CreateElement(document, @"VERZEICHNIS_KEY", lines[23]));
            sonpoFldvz.AppendChild(CreateElement(document, @"VTRANS_KEY", lines[24]));
            sonpoFldvz.AppendChild(CreateElement(document, @"BELEG_KEY_FALL", lines[25]));
            sonpoFldvz.AppendChild(CreateElement(document, @"BELEG_KEY_NACH", lines[26]));

            var sonpoFlsb = document.CreateElement(@"Sonpo_FLSB");
            root.AppendChild(sonpoFlsb);
            sonpoFlsb.AppendChild(CreateElement(document, @"BN_FORMAT_KEY", lines[27]));
            sonpoFlsb.AppendChild(CreateElement(document, @"BN_WERT", lines[28]));

            var sonpoFlkz = document.CreateElement(@"Sonpo_FLKZ");
            // Sonpo_FLKZ nests inside Sonpo_FLSB, after its two fields.
            sonpoFlsb.AppendChild(sonpoFlkz);
            sonpoFlkz.AppendChild(CreateElement(document, @"SONPO_KZ_KEY_BOOL1", lines[29]));
            sonpoFlkz.AppendChild(CreateElement(document, @"SONPO_KZ_KEY_BOOL2", lines[30]));
            sonpoFlkz.AppendChild(CreateElement(document, @"SONPO_KZ_KEY_STR1", lines[31]));
            
            var sonpoFlktr = document.CreateElement(@"Sonpo_FLKTR");
            root.AppendChild(sonpoFlktr);
            // Entries 32 and 33 both become elements named BELEG_KEY, so a reader can tell them
            // apart only by order.
            sonpoFlktr.AppendChild(CreateElement(document, @"BELEG_KEY", lines[32]));
            sonpoFlktr.AppendChild(CreateElement(document, @"BELEG_KEY", lines[33]));

            return document;
        }

        /// <summary>
        /// Setting InnerText stores the value as a text node, so characters such as &lt; or &amp;
        /// are escaped on output rather than forming markup.
        /// </summary>
        private static XmlNode CreateElement(XmlDocument doc, string name, string innerText)
        {
            var element = doc.CreateElement(name);
            element.InnerText = innerText;
            return element;
        }

        /// <summary>
        ///     Ersetzt Sonderzeichen, damit die QR Codes lesbar sind.
        /// </summary>
        /// <param name="value">Wird encoded</param>
        /// <returns>Encoded value</returns>
        internal static string Encode(string value)
        {
            // The pairs come from resources. Each pair is applied with string.Replace over the
            // whole serialized text, one after another, so the output of the first replacement is
            // the input to the second.
            var encoding = new Dictionary<string, string>
            {
                {Resources.HtmlBinarySymbol, Resources.HtmlBinarySymbolEncoded},
                {Resources.HtmlVerticalBar, Resources.HtmlVerticalBarEncoded}
            };

            var encoded = value;
            foreach (var toEncode in encoding)
            {
                encoded = encoded.Replace(toEncode.Key, toEncode.Value);
            }
            return encoded;
        }
    }
}

/*
 * Template variable producing a reduced SONPO XML from the same 35-line text as QrCodeQrChXml. It
 * keeps BAR_CODE, the Sonpo_FLDT pair and the Sonpo_FLSB group with two flags, read from the same
 * entry positions. The result goes through the shared Encode. Only entries 3, 18, 19 and 27 to 30
 * are used, but the split must still reach entry 30.
 */
using System.Xml;

namespace RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content.Vars
{
    /// <summary>
    ///     QrCodeQrChXml vereinfacht.
    /// </summary>
    internal class QrCodeQrChXmlVari1 : IVariable
    {
        public string Name { get; } = @"QrCodeQrChXmlVari1";

        public bool Eval(string text, out string value)
        {
            value = QrCodeQrChXml
                .Encode(ToXml(LinebreakNormalizer.Split(LinebreakNormalizer.ToMaxLines(text, 35))).InnerXml);
            return true;
        }

        private XmlDocument ToXml(string[] lines)
        {
            var document = new XmlDocument();

            var root = document.CreateElement(@"SONPO");
            document.AppendChild(root);

            // BAR_CODE sits directly under the root here, whereas the full variant nests it in
            // Sonpo_FLT.
            root.AppendChild(CreateElement(document, @"BAR_CODE", lines[3]));

            var sonpoFldt = document.CreateElement(@"Sonpo_FLDT");
            root.AppendChild(sonpoFldt);
            sonpoFldt.AppendChild(CreateElement(document, @"BN_KEY_ADD", lines[18]));
            sonpoFldt.AppendChild(CreateElement(document, @"BN_KEY_FKT", lines[19]));

            var sonpoFlsb = document.CreateElement(@"Sonpo_FLSB");
            root.AppendChild(sonpoFlsb);
            sonpoFlsb.AppendChild(CreateElement(document, @"BN_FORMAT_KEY", lines[27]));
            sonpoFlsb.AppendChild(CreateElement(document, @"BN_WERT", lines[28]));

            var sonpoFlkz = document.CreateElement(@"Sonpo_FLKZ");
            sonpoFlsb.AppendChild(sonpoFlkz);
            // Unlike the full form, SONPO_KZ_KEY_STR1 from entry 31 is left out.
            sonpoFlkz.AppendChild(CreateElement(document, @"SONPO_KZ_KEY_BOOL1", lines[29]));
            sonpoFlkz.AppendChild(CreateElement(document, @"SONPO_KZ_KEY_BOOL2", lines[30]));

            return document;
        }

        private static XmlNode CreateElement(XmlDocument doc, string name, string innerText)
        {
            var element = doc.CreateElement(name);
            element.InnerText = innerText;
            return element;
        }
    }
}

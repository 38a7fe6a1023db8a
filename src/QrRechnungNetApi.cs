using System.Diagnostics;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    internal class QrRechnungNetApi
    {
        static string _baseUrl = "http://www.qrrechnung.net:20001";

        public void OpenEditUi(string qrBillRaw)
        {
            GuiUtils.OpenUrl(_baseUrl + "/edit#qrrdata=" + ToQueryString(qrBillRaw));
        }

        /// <summary>
        /// Each line is escaped on its own and lines are joined with an escaped newline, so the
        /// fragment keeps the line structure the editor reads.
        /// </summary>
        private static string ToQueryString(string raw)
        {
            // Splitting through the normalizer lets CRLF, LF and CR input give the same lines.
            var lines = LinebreakNormalizer.Split(raw);
            var sb = new System.Text.StringBuilder();
            for (int i = 0; i < lines.Length; i++)
            {
                sb.Append(System.Uri.EscapeDataString(lines[i]));
                if (i + 1 < lines.Length)
                {
                    sb.Append(System.Uri.EscapeDataString("\n"));
                }
            }

            return sb.ToString();
        }
    }
}

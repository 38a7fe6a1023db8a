/*
 * Serializes the output's Data to JSON with Json.NET, passes the result through Utils.ToBase64 and
 * writes it as one console line.
 */
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.ScanOutput
{
    class ConsoleOutput : IScanOutput
    {
        public string DisplayText
        {
            get
            {
                return MainRes.ConsoleOutput_DisplayText;
            }
        }

        public void Write(JsonOutput output)
        {
            Console.WriteLine(Utils.ToBase64(Newtonsoft.Json.JsonConvert.SerializeObject(output.Data)));
        }
    }
}

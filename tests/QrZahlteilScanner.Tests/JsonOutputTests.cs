/*
 * Checks the envelope JsonOutput builds. One ScannedData fills event.data and leaves event.meta
 * null, several fill event.meta and leave event.data null, and ConsoleOutput writes one Base64
 * line per envelope. Inside the decoded JSON the qrCode field is Base64 again.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.ScanOutput;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    public class JsonOutputTests
    {
        [Fact]
        public void OneScanIsOneBase64LineWithTheDataNodeAndSeveralGoIntoMeta()
        {
            var console = new StringWriter();
            var stdout = Console.Out;
            // Standard output is swapped for a StringWriter to capture what ConsoleOutput prints;
            // the finally block restores it even if Write throws, so later tests print to the real
            // console.
            Console.SetOut(console);
            try
            {
                new ConsoleOutput().Write(JsonOutput.Create(new ScannedData(ScannedType.Kodierzeile, "0100003949753>120000000000234478943216899+ 010001628>")));
            }
            finally
            {
                Console.SetOut(stdout);
            }

            // RemoveEmptyEntries drops the empty piece after the final newline, so Assert.Single
            // below sees only real lines.
            var lines = console.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
            var one = JObject.Parse(Utils.FromBase64(Assert.Single(lines)));
            var data = (JObject) one["event"]["data"];
            Assert.Equal(JTokenType.Null, one["event"]["meta"].Type);
            Assert.Equal("kodierzeile", data["scanType"].Value<string>());
            Assert.Equal("0100003949753>120000000000234478943216899+ 010001628>", Utils.FromBase64(data["qrCode"].Value<string>()));
            Assert.Equal(JTokenType.Null, data["pdf"].Type);

            var several = JsonOutput.Create(new[]
            {
                new ScannedData(ScannedType.QrCode, "a"),
                new ScannedData(ScannedType.QrCode, "b") { Pdf = new byte[] { 1 } }
            }).Data;
            Assert.Equal(JTokenType.Null, several["event"]["data"].Type);
            var meta = (JArray) several["event"]["meta"];
            Assert.Equal(new[] { "a", "b" }, meta.Select(o => Utils.FromBase64(o["qrCode"].Value<string>())));
            // "AQ==" is the Base64 form of the single byte 1.
            Assert.Equal("AQ==", meta[1]["pdf"].Value<string>());
        }
    }
}

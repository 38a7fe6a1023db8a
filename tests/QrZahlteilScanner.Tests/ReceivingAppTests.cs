/*
 * Loads the built-in receiving-app repository the way settings do, takes the config one app holds
 * for one scan type, and runs its action sequence on a simulator that only records. The expected
 * keystrokes and typed texts can then be compared in order. Two more tests run a single
 * ContentAction with a formula: an unknown function name ends in SendTextException, and a quoted
 * argument after a space arrives without its apostrophes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RenraNex.QrZahlteilScanner.WinUi.InputSim;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Content;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.Sequence;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// Runs configs of the built-in Repository.xml through a recording simulator.
    /// </summary>
    public class ReceivingAppTests
    {
        /// <summary>
        /// Ids of two apps in the built-in repository; GetConfig fails unless exactly one app
        /// carries each.
        /// </summary>
        private const string KeyboardAppId = "216433f1-f6e8-4578-bf28-515a20eee60f";
        private const string InputSimulatorAppId = "c200318a-054a-44cc-95eb-dc3eded84383";

        // Made-up bill: QR-IBAN with a valid mod-97 check, QRR reference with a valid mod-10 check digit.
        private const string QrBill =
            "SPC\r\n0200\r\n1\r\nCH3930808000012345678\r\n" +
            "S\r\nBeispiel Handwerk AG\r\nMusterstrasse\r\n12\r\n8000\r\nZürich\r\nCH\r\n" +
            "\r\n\r\n\r\n\r\n\r\n\r\n\r\n" +
            "1234.50\r\nCHF\r\n" +
            "S\r\nErika Muster\r\nBeispielweg\r\n5\r\n3000\r\nBern\r\nCH\r\n" +
            "QRR\r\n310000000000000000047110003\r\nRechnung 4711\r\nEPD";

        // Made-up coding line: type 01 (CHF with amount), 3949.75, reference, participant number 01-162-8.
        private const string CodingLine = "0100003949753>120000000000234478943216899+ 010001628>";

        /// <summary>
        /// The prefixes tell hotkeys from texts in one list; a hotkey is recorded by its string
        /// form, such as "LeftCtrl + n".
        /// </summary>
        private class RecordingSimulator : IInputSimulator
        {
            public List<string> Sent { get; } = new List<string>();

            public void Text(HotKey hotkey) => Sent.Add("keys:" + hotkey);

            public void Text(string text) => Sent.Add("text:" + text);
        }

        private static Config GetConfig(string appId, ScannedType type)
        {
            // The way Settings.Load loads the built-in repository.
            var repo = new Repo();
            repo.Load(new ResourceConfigLoader());
            // Single fails when the id is missing or repeated, and the assert fails when the app
            // has no config for the scan type.
            Assert.True(repo.Apps.Single(o => o.Id == appId).TryGetConfig(type, out var config));
            return config;
        }

        [Fact]
        public void SwissQrBillConfigTypesFieldsAndKeys()
        {
            var config = GetConfig(InputSimulatorAppId, ScannedType.QrCode);
            var sim = new RecordingSimulator();

            // From the CRLF-separated bill the config types the IBAN, the creditor's postcode 8000
            // (not the debtor's 3000), the QRR reference and the message, with Tab between them
            // and Return at the end.
            config.Actions.Perform(sim, QrBill);

            Assert.Equal(SimulatorEngine.InputSimulator, config.Actions.SimulatorEngine);
            Assert.Equal(new[]
            {
                "keys:LeftCtrl + n",
                "text:CH3930808000012345678",
                "keys:Tab",
                "text:8000",
                "keys:Tab",
                "text:310000000000000000047110003",
                "keys:Tab",
                "text:Rechnung 4711",
                "keys:Return"
            }, sim.Sent);
        }

        [Fact]
        public void KodierzeileConfigTypesFieldsAndKeys()
        {
            var config = GetConfig(KeyboardAppId, ScannedType.Kodierzeile);
            var sim = new RecordingSimulator();

            // Trace of the coding line: after type "01" come ten amount digits 0000394975, read as
            // 3949.75, then a check digit 3. The 27-digit reference follows ">". The participant
            // number 010001628 is typed as 01-162-8, with the middle zeros dropped.
            config.Actions.Perform(sim, CodingLine);

            Assert.Equal(SimulatorEngine.FrameworkSendKeys, config.Actions.SimulatorEngine);
            Assert.Equal(new[]
            {
                "text:01-162-8",
                "keys:Tab",
                "text:120000000000234478943216899",
                "keys:Tab",
                "text:3949.75",
                "keys:Return"
            }, sim.Sent);
        }

        [Fact]
        public void UnknownFormulaThrowsSendTextException()
        {
            var action = new ContentAction(new Formula("Gibtsnicht(1)"));

            Assert.Throws<SendTextException>(() => action.Perform(new RecordingSimulator(), QrBill));
        }

        [Fact]
        public void FormulaArgumentAfterASpaceLosesItsApostrophes()
        {
            var sim = new RecordingSimulator();

            new ContentAction(new Formula("Datum(0, 'yyyy')")).Perform(sim, QrBill);

            Assert.Equal(new[] { "text:" + DateTime.Today.Year }, sim.Sent);
        }
    }
}

/*
 * Turns scanned QR text into short summaries and Swiss QR bill fields, schedules backend
 * reconnects after failures, and normalizes line breaks. QrDataStructured tries Swiss QR bill
 * decoding first, then EPC matching, and otherwise falls back to the raw text cut to 60
 * characters. BackendReconnecter subscribes to API events when it is constructed. Each failed
 * start, and each close while not manually stopped, records a failure and then raises either
 * ReconnectFailed or a delayed ShouldConnect. LinebreakNormalizer turns every line-break variant
 * into a single CR before it splits the text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    public class QrDataStructured : RenraNex.QrZahlteilScanner.WinUi.StructuredData.StructuredData
	{
		public QrDataStructured(QrZahlteilService.ScannedData qrData) : base(qrData)
		{
		}

        /// <summary>
        /// Wraps a decoded string as ScannedData of type QrCode, so both constructors end up in the
        /// base.
        /// </summary>
        public QrDataStructured(string rawDecoded) : this(QrZahlteilService.ScannedData.Create(QrZahlteilService.ScannedType.QrCode, rawDecoded)) { }
        public override string ToShortText()
        {
            if (TryParseShortText(out var text))
                return text;
            // else
            var lines = LinebreakNormalizer.Split(Data.Raw);
            var joined = string.Join(Environment.NewLine, lines);
            return joined.Substring(0, Math.Min(joined.Length, 60));
        }

        public bool TryParseShortText(out string value)
        {
		    // Swiss decoding is tried first, so text that also matches EPC is summarized in the
		    // Swiss format.
		    if (IsParsableSwissQrBill(Data.Raw))
            {
                value = GetShortTextSwissQrBill();
                return true;
            }

            if (StructuredData.EpcQrCode.Matches(Data.Raw))
            {
                value = GetShortTextEpcQrCode();
                return true;
            }

            value = null;
            return false;
        }

        private string GetShortTextEpcQrCode()
        {
            var epc = new StructuredData.EpcQrCode(Data.Raw);
            var shortText = new System.Text.StringBuilder();
            shortText.Append(epc.GetCreditorName());
            if (epc.HasBetrag)
                shortText.Append(string.Format(" {0} {1}", epc.GetBetragOrZero(), epc.Currency));
            return shortText.ToString();
        }

        private string GetShortTextSwissQrBill()
        {
            var decoded = Codecrete.SwissQRBill.Generator.QRBill.DecodeQrCodeText(Data.Raw);
            var shortText = new System.Text.StringBuilder();
            shortText.Append(decoded.Creditor.Name);
            if (decoded.Amount != null)
            {
                // "N2" follows the current culture; under en-US, 1234.5 becomes "1,234.50", giving
                // "Name 1,234.50 CHF".
                shortText.Append(" " + decoded.Amount.Value.ToString("N2") + " " + decoded.Currency);
            }
            return shortText.ToString();
        }

        /// <summary>
        /// Any exception from decoding counts as not parsable. Callers decode the text again after
        /// this check.
        /// </summary>
        public static bool IsParsableSwissQrBill(string text)
        {
            try
            {
                Codecrete.SwissQRBill.Generator.QRBill.DecodeQrCodeText(text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// No parse check is made here, so for non-Swiss text the decoder's exception reaches the
        /// caller.
        /// </summary>
        public string? GetReferenzNrOrNull()
        {
            return Codecrete.SwissQRBill.Generator.QRBill.DecodeQrCodeText(Data.Raw).Reference;
        }

        /// <summary>
        /// A bill without an amount yields 0m, so a zero amount and a missing one look the same.
        /// </summary>
        public decimal GetBetragOrZero()
        {
            return Codecrete.SwissQRBill.Generator.QRBill.DecodeQrCodeText(Data.Raw).Amount ?? 0m;
        }

        /// <summary>
        /// Returns an empty array for non-Swiss text or a bill without alternative schemes. Only
        /// schemes accepted by QrBillCc.Matches are converted.
        /// </summary>
        public override StructuredData.QrBillCc[] GetQrBillCc()
        {
            if (!IsParsableSwissQrBill(Data.Raw))
                return [];

            var bill = Codecrete.SwissQRBill.Generator.QRBill.DecodeQrCodeText(Data.Raw);
            if (bill.AlternativeSchemes == null)
                return [];

            var ccs = new List<StructuredData.QrBillCc>();
            foreach (var alt in bill.AlternativeSchemes)
            {
                if (StructuredData.QrBillCc.Matches(alt))
                    ccs.Add(StructuredData.QrBillCc.Create(alt));
            }

            return ccs.ToArray();
        }

        public override History.SwissQrBillAddress? GetDebtorAddressOrNull()
        {
            if (!IsParsableSwissQrBill(Data.Raw))
                return null;
            var bill = Codecrete.SwissQRBill.Generator.QRBill.DecodeQrCodeText(Data.Raw);
            if (bill.Debtor != null)
            {
                return new History.SwissQrBillAddress(bill.Debtor);
            }
            return null;
        }
    }

    internal class BackendReconnecter
    {
        private readonly QrZahlteilService.QrZahlteilServiceApi _api;

        /// <summary>
        /// Set from outside before an intentional stop. Connected resets it, so a later close
        /// counts as a failure again.
        /// </summary>
        public bool ManuallyStopped { get; set; }

        /// <summary>
        /// Entries are never removed. Failed filters them by age instead.
        /// </summary>
        private readonly List<Fail> _fails = new List<Fail>();
		private readonly Random _random = new Random();

		public BackendReconnecter(QrZahlteilService.QrZahlteilServiceApi api)
		{
			_api = api ?? throw new ArgumentNullException(nameof(api));
			_api.StartFailed += _api_StartFailed;
			_api.Connected += _api_Connected;
            _api.Close += _api_Close;
		}

		private void _api_StartFailed(object sender, QrZahlteilService.StartFailedEventArgs e)
		{
			Failed();
        }

		private void _api_Connected(object sender, QrZahlteilService.ConnectedEventArgs e)
		{
            ManuallyStopped = false;
        }

        private void _api_Close(object sender, EventArgs e)
        {
            if (ManuallyStopped)
                return;
            Failed();
        }

		private void Failed()
		{
			_fails.Add(new Fail());
			// Random.Next excludes its upper bound, so the delay is 120 to 299 seconds.
			var delay = TimeSpan.FromSeconds(_random.Next(120, 300));
			var failTimespan = TimeSpan.FromMinutes(60d);
			// With failures at 10:00 and 10:45, the count is 2 and ReconnectFailed is raised. With
			// failures at 10:00 and 11:05, only one falls within the hour, so a reconnect is
			// scheduled.
			var failCount = _fails.Count(o => DateTime.Now - o.At < failTimespan);
			if (failCount >= 2)
			{
				OnReconnectFailed(EventArgs.Empty);
			}
			else
			{
				OnShouldConnect(delay);
			}
		}

		private void OnShouldConnect(TimeSpan delay)
		{
			// The timer fires once. When it fires, ShouldConnect is raised only if the API is
			// closed and not already connecting.
			var timer = new System.Timers.Timer(delay.TotalMilliseconds) { AutoReset = false };
			timer.Elapsed += (_, _) =>
			{
				if (!_api.IsClosed || _api.IsConnecting)
					return;
				// Calls the EventArgs overload, which raises the event, not the TimeSpan overload.
				OnShouldConnect(EventArgs.Empty);
			};
			timer.Start();
		}

		private class Fail
		{
			public override string ToString() => At.ToString(CultureInfo.InvariantCulture);
			/// <summary>
			/// The failure time is taken when the Fail object is created.
			/// </summary>
			public readonly DateTime At = DateTime.Now;
		}


		private EventHandler<EventArgs>? _reconnectFailedEvent;
		internal event EventHandler<EventArgs> ReconnectFailed
		{
			add
			{
				_reconnectFailedEvent += value;
			}
			remove { _reconnectFailedEvent -= value; }
		}

		private void OnReconnectFailed(EventArgs e)
		{
			_reconnectFailedEvent?.Invoke(this, e);
		}

		private EventHandler<EventArgs>? _shouldConnectEvent;
		internal event EventHandler<EventArgs> ShouldConnect
		{
			add
			{
				_shouldConnectEvent += value;
			}
			remove { _shouldConnectEvent -= value; }
		}

		private void OnShouldConnect(EventArgs e)
		{
			_shouldConnectEvent?.Invoke(this, e);
		}
	}

    internal static class LinebreakNormalizer
    {
        public static string Normalize(string raw)
        {
            return ToCr(raw);
        }

        public static string[] Split(string raw)
        {
            return Normalize(raw).Split('\r');
        }

        internal static string ToCr(string text)
        {
            // "\r\n" is listed before "\n" and "\r", so each pair becomes one CR. For example,
            // "a\r\n\r\nb" becomes "a\r\rb", which splits into "a", "" and "b".
            return System.Text.RegularExpressions.Regex.Replace(text, @"(\r\n)|(\n\r)|(\n)|(\r)", "\r");
        }

        public static string ToNewLine(string raw)
        {
            return ConvertTo(raw, Environment.NewLine);
        }

        /// <summary>
        /// No terminator is added after the last line. A trailing break in raw gives an empty last
        /// line, so the output still ends with the terminator.
        /// </summary>
        public static string ConvertTo(string raw, string lineTermination)
        {
            var sb = new System.Text.StringBuilder();
            var lines = Split(raw);
            for (int i = 0; i < lines.Length; i++)
            {
                var line = lines[i];
                sb.Append(line);
                if (i < lines.Length - 1)
                    sb.Append(lineTermination);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Always produces exactly maxLines lines: missing lines are empty and extra lines are
        /// dropped. For example, "a\nb" with a limit of 3 gives "a", newline, "b", newline. A limit
        /// of zero or less gives an empty string.
        /// </summary>
        public static string ToMaxLines(string raw, int maxLines)
        {
            var sb = new System.Text.StringBuilder();
            var lines = Split(raw);
            for (int i = 0; i <= maxLines - 1; i++)
            {
                if (i < lines.Length)
                    sb.Append(lines[i]);

                if (i + 1 != maxLines)
                    sb.Append(Environment.NewLine);
            }
            return sb.ToString();
        }
    }
}

// Drives the program's QrZahlteilServiceApi against stubs/ScanService, the stand-in
// for the scanning service and the smartphone written for this project: it serves wss on
// 127.0.0.1, and its scanner mode plays the phone.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// xUnit makes a new instance per test and disposes it afterwards, so Dispose ends the
    /// processes that test started.
    /// </summary>
    public class ScanServiceTests : IDisposable
    {
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// The "ü" checks that the text passes through the file, the phone and the service
        /// unchanged.
        /// </summary>
        private const string QrText = "SPC\n0200\n1\nCH4431999123000889012\nS\nMüller AG\n";

        private readonly List<Process> _children = new List<Process>();

        [Fact]
        public void WelcomeAndScanUnencrypted()
        {
            WelcomeAndScan(encrypted: false);
        }

        [Fact]
        public void WelcomeAndScanEncrypted()
        {
            WelcomeAndScan(encrypted: true);
        }

        /// <summary>
        /// Starts the service, connects the API, and checks the Welcome data and the pairing QR
        /// code. It then runs the phone with the session (plus key and IV when encrypted) and waits
        /// for the Scanned event to carry the text back.
        /// </summary>
        private void WelcomeAndScan(bool encrypted)
        {
            var port = FreePort();
            var listening = new ManualResetEventSlim();
            // The API connects only after the service prints a line starting with "listening".
            // --watch-stdin lets Dispose stop the service by closing its input, and --custom sets
            // the parameter checked as "10" below.
            Start(line => { if (line.StartsWith("listening")) listening.Set(); },
                "serve", "--port", port.ToString(), "--custom", "maxScansPerMonth=10", "--watch-stdin");
            Assert.True(listening.Wait(Timeout), "The stand-in service did not start listening");

            var url = $"wss://127.0.0.1:{port}/";
            var api = new QrZahlteilServiceApi("test-api-key", null, new Uri(url));
            if (encrypted)
            {
                // The secret and IV are read back from api.Encryption later and handed to the
                // phone in hex, so both sides use the same pair.
                api.SetEncryption(new AesEncryption(Utils.CreateSecret(32), Utils.CreateSecret(16)), new QrCodeGenerator());
            }
            ConnectedEventArgs connected = null;
            ScannedData scanned = null;
            string failure = null;
            var connectedEvent = new ManualResetEventSlim();
            var scannedEvent = new ManualResetEventSlim();
            api.Connected += (s, e) => { connected = e; connectedEvent.Set(); };
            api.Scanned += (s, e) => { scanned = e.Data; scannedEvent.Set(); };
            // The failure handlers also release the waits, so an error ends them at once and the
            // Assert.Null on failure reports its text instead of a timeout.
            api.StartFailed += (s, e) => { failure = "start failed"; connectedEvent.Set(); };
            api.ServerError += (s, e) => { failure = $"{e.Key}: {e.Text}"; connectedEvent.Set(); scannedEvent.Set(); };
            // Start runs on its own thread so this one can wait on the events; IsBackground keeps
            // that thread from holding the test process open.
            new Thread(() => api.Start("test-device")) { IsBackground = true }.Start();
            try
            {
                Assert.True(connectedEvent.Wait(Timeout), "no Welcome");
                Assert.Null(failure);
                Assert.False(string.IsNullOrEmpty(connected.SessionId));
                Assert.NotNull(connected.QrCode);
                Assert.Equal("10", connected.CustomParameter["maxScansPerMonth"]);
                Assert.False(api.IsPaymentConfirmed);
                Assert.True(api.LicensedUntil < DateTime.Now);
                // The QR code carries the pairing data, and the key only when encrypted.
                var qrText = new ZXing.BarcodeReader().Decode((Bitmap)connected.QrCode)?.Text;
                Assert.Contains(connected.SessionId, qrText);
                if (encrypted)
                {
                    Assert.Contains(Utils.ToHex(api.Encryption.Secret), qrText);
                }
                else
                {
                    Assert.DoesNotContain(CommandProperty.EncryptionKey, qrText);
                }

                var textFile = Path.GetTempFileName();
                // The file is written without a byte order mark, so the scanned Raw must equal
                // QrText exactly.
                File.WriteAllText(textFile, QrText, new UTF8Encoding(false));
                var phone = new List<string> { "scanner", "--url", url, "--session", connected.SessionId };
                if (encrypted)
                {
                    phone.AddRange(new[] { "--key", Utils.ToHex(api.Encryption.Secret), "--iv", Utils.ToHex(api.Encryption.IV) });
                }
                phone.AddRange(new[] { "scan", "--type", "qr-code", "--text-file", textFile });
                var scanner = Start(null, phone.ToArray());
                // Waits up to 20 seconds for the phone; a nonzero exit code fails the test below.
                Assert.True(scanner.WaitForExit((int)Timeout.TotalMilliseconds), "the phone did not finish");
                File.Delete(textFile);
                Assert.Equal(0, scanner.ExitCode);

                Assert.True(scannedEvent.Wait(Timeout), "no Scanned");
                Assert.Null(failure);
                Assert.Equal(ScannedType.QrCode, scanned.Type);
                Assert.Equal(QrText, scanned.Raw);
            }
            finally
            {
                // Stop runs in finally, so even a failed assertion stops the API.
                api.Stop(true);
            }
        }

        /// <summary>
        /// Port 0 makes the system pick a free port; the listener is stopped at once so the service
        /// can bind that number.
        /// </summary>
        private static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>
        /// Starts the stand-in service (with mono off Windows); each line it prints goes to onLine.
        /// </summary>
        private Process Start(Action<string> onLine, params string[] args)
        {
            var exe = FindScanService();
            // Each argument is wrapped in quotes so that a path with spaces stays one argument.
            var quoted = string.Join(" ", args.Select(a => "\"" + a + "\""));
            // Off Windows the .NET Framework exe runs under mono, which gets the exe path as its
            // first argument.
            var onWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;
            var process = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = onWindows ? exe : "mono",
                    Arguments = onWindows ? quoted : "\"" + exe + "\" " + quoted,
                    UseShellExecute = false,
                    RedirectStandardInput = true,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true
                }
            };
            // e.Data is null once the stream ends, so only real lines reach onLine.
            process.OutputDataReceived += (s, e) => { if (e.Data != null) onLine?.Invoke(e.Data); };
            // Standard error is read and dropped so a full pipe cannot stall the child.
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            _children.Add(process);
            return process;
        }

        /// <summary>
        /// stubs/ScanService/bin/{Debug,Release}/net48/ScanService.exe above the test assembly.
        /// </summary>
        private static string FindScanService()
        {
            // Walks up from the test assembly's folder until one holds the stubs tree; if both a
            // Debug and a Release build exist, the newer one wins.
            for (var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory); dir != null; dir = dir.Parent)
            {
                var found = new[] { "Debug", "Release" }
                    .Select(c => Path.Combine(dir.FullName, "stubs", "ScanService", "bin", c, "net48", "ScanService.exe"))
                    .Where(File.Exists)
                    .OrderByDescending(File.GetLastWriteTimeUtc)
                    .FirstOrDefault();
                if (found != null)
                {
                    return found;
                }
            }
            throw new FileNotFoundException("ScanService.exe not found; build stubs/ScanService first");
        }

        public void Dispose()
        {
            foreach (var child in _children)
            {
                try
                {
                    // Serve mode stops when its standard input closes.
                    child.StandardInput.Close();
                    // After its input closes, a child gets five seconds to exit before it is
                    // killed.
                    if (!child.WaitForExit(5000))
                    {
                        child.Kill();
                    }
                }
                catch (Exception ex) when (ex is InvalidOperationException || ex is IOException)
                {
                    // Already gone.
                }
                // Each Process is disposed whether or not stopping it succeeded.
                child.Dispose();
            }
        }
    }
}

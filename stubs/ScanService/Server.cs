// Stand-in for the scanning service (cloud server) and the smartphone scanner app, written for
// this project: the service side. The program connects to "/", the phone (scanner mode) to
// "/scanner"; the service answers register with Welcome and relays the phone's data unchanged.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using System;
using System.Collections.Concurrent;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using WebSocketSharp;
using WebSocketSharp.Server;
using ZXing;
using ZXing.QrCode;

namespace RenraNex.QrZahlteilScanner.WinUi.Stubs.ScanService
{
    internal static class Server
    {
        public const int ProtocolVersion = 2;
        public const string CertificatePassword = "scanservice";

        private static readonly object ConsoleLock = new object();
        private static WebSocketServer _server;

        public static string ServiceUrl { get; private set; }
        public static JObject CustomParameter { get; } = new JObject();
        public static ConcurrentDictionary<string, Session> Sessions { get; } = new ConcurrentDictionary<string, Session>();

        public class Session
        {
            public string ConnectionId;
            public bool IsEncrypted;
            public bool AcceptScannedBatch;
        }

        public static int Run(Options options)
        {
            var port = int.Parse(options.Get("port", "8443"));
            foreach (var custom in options.All("custom"))
            {
                var at = custom.IndexOf('=');
                if (at <= 0)
                {
                    throw new UsageException("--custom needs name=value: " + custom);
                }
                CustomParameter[custom.Substring(0, at)] = custom.Substring(at + 1);
            }

            var certificate = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "cert.pfx");
            // Loopback only: this stand-in is never reachable from another machine.
            _server = new WebSocketServer(IPAddress.Loopback, port, true);
            _server.Log.Output = (data, file) => { };
            _server.SslConfiguration.ServerCertificate = new X509Certificate2(certificate, CertificatePassword);
            _server.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
            _server.AddWebSocketService<ProgramEndpoint>("/");
            _server.AddWebSocketService<ScannerEndpoint>("/scanner");
            try
            {
                _server.Start();
            }
            catch (InvalidOperationException ex)
            {
                Console.Error.WriteLine($"error: cannot listen on 127.0.0.1:{port}: {ex.InnerException?.Message ?? ex.Message}");
                return 1;
            }
            ServiceUrl = $"wss://127.0.0.1:{port}/";
            Print($"listening url={ServiceUrl} scanner={ServiceUrl}scanner");

            var stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (s, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            if (options.Get("watch-stdin") != null)
            {
                new Thread(() =>
                {
                    while (Console.In.ReadLine() != null)
                    {
                    }
                    stop.Set();
                }) { IsBackground = true }.Start();
            }
            stop.WaitOne();
            Print("stopping");
            _server.Stop();
            return 0;
        }

        public static void Print(string line)
        {
            lock (ConsoleLock)
            {
                Console.WriteLine(line);
                Console.Out.Flush();
            }
        }

        public static string Result(string type, JObject properties = null)
        {
            var result = new JObject
            {
                [CommandProperty.Type] = type,
                [CommandProperty.Version] = ProtocolVersion
            };
            if (properties != null)
            {
                result.Merge(properties);
            }
            return new JObject { [Command.Result] = result }.ToString(Formatting.None);
        }

        public static string Error(string code, string key, string text)
        {
            var error = new JObject { [CommandProperty.Code] = code, [CommandProperty.Key] = key };
            if (text != null)
            {
                error[CommandProperty.Text] = text;
            }
            return new JObject { [Command.Error] = error }.ToString(Formatting.None);
        }

        /// <summary>
        /// Sends to the program connection of a session; false if it has none open.
        /// </summary>
        public static bool SendToProgram(Session session, string message)
        {
            var id = session.ConnectionId;
            if (id == null || !_server.WebSocketServices["/"].Sessions.TryGetSession(id, out var connection)
                || connection.State != WebSocketState.Open)
            {
                return false;
            }
            _server.WebSocketServices["/"].Sessions.SendTo(message, id);
            return true;
        }

        public static string QrCodePngBase64(string text)
        {
            var writer = new BarcodeWriter
            {
                Format = BarcodeFormat.QR_CODE,
                Options = new QrCodeEncodingOptions { CharacterSet = "UTF-8", DisableECI = true, Width = 200, Height = 200 }
            };
            using (var bitmap = writer.Write(text))
            using (var stream = new MemoryStream())
            {
                bitmap.Save(stream, ImageFormat.Png);
                return Convert.ToBase64String(stream.ToArray());
            }
        }
    }

    /// <summary>
    /// The program's connection: register and ping.
    /// </summary>
    internal class ProgramEndpoint : WebSocketBehavior
    {
        private string _sessionId;

        protected override void OnMessage(MessageEventArgs e)
        {
            JObject request;
            try
            {
                request = JObject.Parse(e.Data);
            }
            catch (JsonException)
            {
                Server.Print("bad-json from=program");
                return;
            }

            var command = (string)request["command"];
            if (command == Command.Ping)
            {
                Server.Print($"ping session={_sessionId}");
                return;
            }
            if (command != Command.Register)
            {
                Server.Print($"unknown-command command={command}");
                return;
            }

            var version = (int?)request["version"] ?? 0;
            if (version != Server.ProtocolVersion)
            {
                Server.Print($"register-refused version={version}");
                Send(Server.Error("400", "VERSION_DIFFERENCE",
                    $"register failed: The API client version {version} is incompatible with the server API version {Server.ProtocolVersion}."));
                return;
            }

            var sessionId = (string)request["sessionId"];
            if (string.IsNullOrEmpty(sessionId))
            {
                sessionId = Guid.NewGuid().ToString("N");
            }
            var isEncrypted = (bool?)request["isEncrypted"] ?? false;
            _sessionId = sessionId;
            Server.Sessions[sessionId] = new Server.Session
            {
                ConnectionId = ID,
                IsEncrypted = isEncrypted,
                AcceptScannedBatch = (bool?)request["acceptScannedBatch"] ?? false
            };
            Server.Print($"register session={sessionId} encrypted={isEncrypted.ToString().ToLowerInvariant()}"
                + $" acceptScannedBatch={((bool?)request["acceptScannedBatch"] ?? false).ToString().ToLowerInvariant()}"
                + $" pictureFormat={(string)request["pictureFormat"]} apiKey={(string)request["apiKey"]}"
                + $" licenseKey={(string)request["licenseKey"]} productVersion={(string)request["productVersion"]}");

            // The pairing data is what the phone reads from the QR code; its pairing marker lets
            // the program's scan from screen skip it (QrCodeDecoder.LooksLikePairingCode).
            var pairingData = new JObject
            {
                ["pairing"] = "QrZS_" + sessionId + "_wants_to_pair_with_you",
                ["sessionId"] = sessionId,
                ["service"] = Server.ServiceUrl
            }.ToString(Formatting.None);
            var welcome = new JObject
            {
                [CommandProperty.SessionId] = sessionId,
                // Stands in for a licence server that always refuses: a given licence key ran out
                // yesterday; without a key there is no licence date at all (the trial applies).
                [CommandProperty.LicensedUntil] = string.IsNullOrEmpty((string)request["licenseKey"])
                    ? "1970-01-01"
                    : DateTime.Today.AddDays(-1).ToString("yyyy-MM-dd"),
                [CommandProperty.IsPaymentConfirmed] = false,
                [CommandProperty.CustomParameter] = Server.CustomParameter.DeepClone()
            };
            if (isEncrypted)
            {
                // The program adds its key and IV and draws the QR code itself.
                welcome[CommandProperty.PairingData] = pairingData;
            }
            else
            {
                welcome[CommandProperty.PairingCode] = Server.QrCodePngBase64(pairingData);
            }
            Send(Server.Result(ResultType.Welcome, welcome));
        }

        protected override void OnClose(CloseEventArgs e)
        {
            Server.Print($"closed session={_sessionId ?? "-"}");
        }
    }

    /// <summary>
    /// The phone's connection: one command, one acknowledgement {ok, message}.
    /// </summary>
    internal class ScannerEndpoint : WebSocketBehavior
    {
        protected override void OnMessage(MessageEventArgs e)
        {
            JObject request;
            try
            {
                request = JObject.Parse(e.Data);
            }
            catch (JsonException)
            {
                Reply(false, "bad json");
                return;
            }

            var command = (string)request["command"];
            var sessionId = (string)request["sessionId"];
            if (sessionId == null || !Server.Sessions.TryGetValue(sessionId, out var session))
            {
                Server.Print($"scanner-refused command={command} session={sessionId} reason=unknown-session");
                Reply(false, $"unknown session {sessionId}");
                return;
            }

            string message;
            string note = command;
            var data = request[CommandProperty.Data];
            var hasData = command == "pair" || command == "scan" || command == "batch";
            if (hasData && ((bool?)request["encrypted"] ?? false) != session.IsEncrypted)
            {
                message = Server.Error("400", ErrorCodeKey.ScannerEncryptionMismatch,
                    "The scanner and the program do not agree on encryption.");
                note = "error key=" + ErrorCodeKey.ScannerEncryptionMismatch;
            }
            else if (command == "pair")
            {
                message = Server.Result(ResultType.PairingCompleted, new JObject { [CommandProperty.Data] = data });
            }
            else if (command == "scan")
            {
                message = Server.Result(ResultType.Scanned, new JObject { [CommandProperty.Data] = data });
            }
            else if (command == "batch" && !session.AcceptScannedBatch)
            {
                message = Server.Error("400", "BATCH_NOT_ACCEPTED",
                    "The scanner sent a batch, but the program does not accept batches.");
                note = "error key=BATCH_NOT_ACCEPTED";
            }
            else if (command == "batch")
            {
                message = Server.Result(ResultType.ScannedBatch, new JObject { [CommandProperty.Data] = data });
            }
            else if (command == "unpair")
            {
                message = Server.Result(ResultType.Unpaired);
            }
            else if (command == "error")
            {
                message = Server.Error((string)request[CommandProperty.Code] ?? "400",
                    (string)request[CommandProperty.Key] ?? "ERROR", (string)request[CommandProperty.Text]);
                note = "error key=" + (string)request[CommandProperty.Key];
            }
            else
            {
                Reply(false, $"unknown command {command}");
                return;
            }

            if (!Server.SendToProgram(session, message))
            {
                Server.Print($"scanner-refused command={command} session={sessionId} reason=program-not-connected");
                Reply(false, $"session {sessionId} has no open program connection");
                return;
            }
            Server.Print($"relay {note} session={sessionId}");
            Reply(true, $"sent {note} to session {sessionId}");
        }

        private void Reply(bool ok, string message)
        {
            Send(new JObject { ["ok"] = ok, ["message"] = message }.ToString(Formatting.None));
        }
    }
}

/*
 * Client for a WebSocket pairing and scanning service. Start connects and registers the device;
 * after that, incoming JSON messages are turned into events such as Connected, ScannerConnected,
 * Scanned, ScannedBatch and ServerError. The session ID, the license state and the optional
 * encryption settings are shared between the register request and message handling. Request
 * properties and SetEncryption therefore only affect a session if they are set before Start. An
 * optional timer sends periodic pings, and Stop closes the socket and can drop the session ID so
 * the next Start begins a new session.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Threading.Tasks;
using WebSocketSharp;
using WebSocketSharp.Net;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    public class QrZahlteilServiceApi
    {
        public static readonly Uri DefaultServiceUri = new Uri("wss://service.paymentslip.example:443/");
        /// <summary>
        /// A zero keep-alive disables pinging, because Start only creates the timer when KeepAlive
        /// is positive.
        /// </summary>
        public static readonly TimeSpan DefaultKeepAlive = TimeSpan.Zero;

        private WebSocket _client;
        private readonly string _apiKey;
        /// <summary>
        /// Sent in the register request and replaced by the ID in each welcome message, so a
        /// restart reuses the session unless Stop(true) cleared it.
        /// </summary>
        private string _sessionId;
        private System.Timers.Timer _keepAliveTimer;
        private IQrCodeGenerator _qrCodeGenerator;

        internal event EventHandler<StartFailedEventArgs> StartFailed;
        internal event EventHandler<ConnectedEventArgs> Connected;
        internal event EventHandler<ScannerConnectedEventArgs> ScannerConnected;
        internal event EventHandler<EventArgs> ScannerDisconnected;
        internal event EventHandler<ScannedEventArgs> Scanned;
        internal event EventHandler<ScannedBatchEventArgs> ScannedBatch;
        internal event EventHandler<EventArgs> Close;
        internal event EventHandler<ServerErrorEventArgs> ServerError;

        public PictureFormat PictureFormat { get; set; }
        public bool AcceptScannedBatch { get; set; }
        public string LicenseKey { get; set; }
        public DateTime LicensedUntil { get; private set; }
        public bool IsPaymentConfirmed { get; private set; }
        /// <summary>
        /// Encryption mode is tied to the QR generator: SetEncryption sets both or clears both.
        /// This flag decides how the welcome QR code is built and how data payloads are decoded.
        /// </summary>
        public bool IsEncrypted => _qrCodeGenerator != null;
        public string IdentificationKey { get; set; }

        public Uri ProxyServerUrl { get; set; }
        public string ProxyServerUsername { get; set; }
        public string ProxyServerPassword { get; set; }

        private Uri _serviceUri = DefaultServiceUri;

        public Uri ServiceUri
        {
            get => _serviceUri;
            // A null URI is rejected because Start builds the socket address from it.
            set => _serviceUri = value ?? throw new ArgumentNullException(nameof(ServiceUri));
        }

        /// <summary>
        /// Sent with every request and compared with the version of each result; any mismatch is
        /// reported as a ServerError and the message is dropped.
        /// </summary>
        public int Version => 2;

        public IEncryption Encryption { get; private set; } = new NoEncryption();

        public TimeSpan KeepAlive { get; set; } = DefaultKeepAlive;

        public QrZahlteilServiceApi(string apiKey, string sessionId) : this(apiKey, sessionId, DefaultServiceUri)
        {
        }

        public QrZahlteilServiceApi(string apiKey, string sessionId, Uri uri)
        {
            _apiKey = apiKey ?? throw new ArgumentNullException(nameof(apiKey));
            _sessionId = sessionId;
            ServiceUri = uri;
        }

        public bool IsClosed => _client == null || !_client.IsAlive;

        public bool IsConnecting { get; private set; }

        private void _client_OnClose(object sender, CloseEventArgs e)
        {
            OnClose(EventArgs.Empty);
        }

        /// <summary>
        /// Handles one server message. An error object becomes a ServerError. Otherwise, a result
        /// with a type and a matching version is routed by its type. Messages without a result or a
        /// type are ignored.
        /// </summary>
        private void _client_OnMessage(object sender, MessageEventArgs e)
        {
            var response = JObject.Parse(e.Data);
            if (response.ContainsKey(Command.Error))
            {
                var error = (JObject)response[Command.Error];
                var errorText = GetErrorText(error);

                OnServerError(new ServerErrorEventArgs(
                    error[CommandProperty.Code].ToString(),
                    error[CommandProperty.Key].ToString(),
                    errorText));
                return;
            }

            if (!response.ContainsKey(Command.Result))
            {
                return;
            }
            var result = (JObject)response[Command.Result];
            if (!result.ContainsKey(CommandProperty.Type))
            {
                return;
            }
            var type = result[CommandProperty.Type].ToString();
            // The result must carry a numeric version, otherwise int.Parse throws.
            var version = int.Parse(result[CommandProperty.Version].ToString());

            if (version != Version)
            {
                OnServerError(new ServerErrorEventArgs(
                    "VERSION_DIFFERENCE",
                    "VERSION_DIFFERENCE",
                    $"{type} failed: The API client version {Version} is incompatible with the server API version {version}."));
                return;
            }

            if (type == ResultType.Welcome)
            {
                _sessionId = result[CommandProperty.SessionId].ToString();
                LicensedUntil = DateTime.Parse(result[CommandProperty.LicensedUntil].ToString());
                // If the welcome omits the payment flag, payment is treated as confirmed.
                IsPaymentConfirmed = result.ContainsKey(CommandProperty.IsPaymentConfirmed)
                    ? result.Value<bool>(CommandProperty.IsPaymentConfirmed)
                    : true;

                var customParameter = new Dictionary<string, string>();
                // The custom parameter object is optional. Its properties become string pairs, and
                // a missing object gives an empty dictionary.
                var properties = result[CommandProperty.CustomParameter]?.Children();
                foreach (var property in ((IEnumerable<JToken>)properties ?? new JToken[0]))
                {
                    var jsonProperty = property as JProperty;
                    if (jsonProperty != null)
                    {
                        customParameter.Add(jsonProperty.Name, jsonProperty.Value.Value<string>());
                    }
                }

                Image qrCode;
                // With encryption, the QR code is rendered locally from the pairing data plus the
                // hex-encoded key and IV, so the key and IV travel inside the QR code and not
                // through the service. Without encryption, the server's pairing code is a base64
                // image used as it is.
                if (IsEncrypted)
                {
                    var qrCodeData = JObject.Parse(result[CommandProperty.PairingData].ToString());
                    qrCodeData[CommandProperty.EncryptionKey] = Utils.ToHex(Encryption.Secret);
                    qrCodeData[CommandProperty.InitVector] = Utils.ToHex(Encryption.IV);
                    qrCode = _qrCodeGenerator.Create(qrCodeData.ToString());
                }
                else
                {
                    qrCode = Utils.ToImage(result[CommandProperty.PairingCode].ToString());
                }

                OnConnected(new ConnectedEventArgs(_sessionId, qrCode, customParameter));
                return;
            }

            if (type == ResultType.PairingCompleted)
            {
                var data = GetPlaintextData(result[CommandProperty.Data]);
                // The device name arrives as base64-encoded UTF-8.
                OnScannerConnected(new ScannerConnectedEventArgs(Utils.FromBase64(data[CommandProperty.DeviceName].ToString())));
                return;
            }

            if (type == ResultType.Scanned)
            {
                var data = GetPlaintextData(result[CommandProperty.Data]);
                OnScanned(new ScannedEventArgs(CreateScannedData(data)));
                return;
            }

            if (type == ResultType.ScannedBatch)
            {
                var scanned = new List<ScannedData>();
                // Each batch element is decoded on its own, encrypted or not, exactly like a
                // single scan.
                foreach (var token in result[CommandProperty.Data])
                {
                    var data = GetPlaintextData(token);
                    scanned.Add(CreateScannedData(data));
                }

                OnScannedBatch(new ScannedBatchEventArgs(scanned.ToArray()));
                return;
            }

            if (type == ResultType.Unpaired)
            {
                OnScannerDisconnected(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Builds ScannedData from a decoded payload. The type string is mapped by
        /// ScannedTypeHelper, so unknown strings become Unknown. The raw text is base64-decoded as
        /// UTF-8, each picture is a base64 image, and the PDF is set only when present.
        /// </summary>
        private static ScannedData CreateScannedData(JObject data)
        {
            var serviceType = data[CommandProperty.Type].ToString();
            var rawDecoded = Utils.FromBase64(data[CommandProperty.Raw].ToString());
            var scannedData = new ScannedData(ScannedTypeHelper.Convert(serviceType), rawDecoded);

            var pictures = (JArray)data[CommandProperty.Pictures];
            foreach (var picture in pictures)
            {
                scannedData.Add(Utils.ToImage(picture.ToString()));
            }

            if (data[CommandProperty.Pdf] != null)
            {
                scannedData.Pdf = Convert.FromBase64String(data[CommandProperty.Pdf].ToString());
            }

            return scannedData;
        }

        /// <summary>
        /// Two error keys get localized texts from resources. Any other key falls back to the
        /// server's text, or to null when no text is sent.
        /// </summary>
        private static string GetErrorText(JObject error)
        {
            switch (error[CommandProperty.Key].ToString())
            {
                case ErrorCodeKey.ScannerEncryptionMismatch:
                    return QrZahlteilServiceRes.ScannerEncryptionMismatch;

                case ErrorCodeKey.LicenseKeyInUse:
                    return QrZahlteilServiceRes.LisenceKeyInUse;
            }

            return error.ContainsKey(CommandProperty.Text)
                ? error[CommandProperty.Text].ToString()
                : null;
        }

        /// <summary>
        /// Plain payloads are the JSON object itself. Encrypted payloads are base64 ciphertext that
        /// Encryption.Decrypt turns back into a JSON string.
        /// </summary>
        private JObject GetPlaintextData(JToken data)
        {
            if (!IsEncrypted)
            {
                return JObject.Parse(data.ToString());
            }
            else
            {
                return JObject.Parse(Encryption.Decrypt(Utils.FromBase64String(data.ToString())));
            }
        }

        public void Start()
        {
            Start(Environment.MachineName);
        }

        public void Start(string deviceName)
        {
            Start(deviceName, typeof(QrZahlteilServiceApi).Assembly.GetName().Version.ToString());
        }

        /// <summary>
        /// Refuses to start while a socket is open. Otherwise it always builds a new socket,
        /// replacing any earlier closed client.
        /// </summary>
        public void Start(string deviceName, string productVersion)
        {
            if (!(_client is null) && _client.ReadyState == WebSocketState.Open)
            {
                throw new QrZahlteilServiceApiException(QrZahlteilServiceRes.AlreadyConnectionOpen);
            }

            _client = new WebSocket(ServiceUri.AbsoluteUri);
            _client.Log.Output = (data, s) => { };
            // Only TLS 1.2 is enabled for the secure connection.
            _client.SslConfiguration.EnabledSslProtocols = System.Security.Authentication.SslProtocols.Tls12;
            SetProxyServer();

            _client.OnMessage -= _client_OnMessage;
            _client.OnClose -= _client_OnClose;

            IsConnecting = true;
            var cancellationTokenSource = new CancellationTokenSource();
            // websocket has no way to timeout, so we cancel it in another task
            var connectTask = new Task(() =>
            {
                // Each attempt is followed by a one-second pause, so about ten attempts fit in the
                // timeout below.
                while (_client.ReadyState != WebSocketState.Open && !cancellationTokenSource.Token.IsCancellationRequested)
                {
                    _client.Connect();
                    Thread.Sleep(1000);
                }
            }, cancellationTokenSource.Token);

            connectTask.Start();

            var timeout = new TimeSpan(0, 0, 10);
            try
            {
                // Wait returns false on timeout instead of throwing, and the status check below
                // handles that case. Exceptions thrown in the task body land in the catch.
                connectTask.Wait(timeout);
            }
            catch (Exception ex)
            {
                IsConnecting = false;
                cancellationTokenSource.Cancel();
                _client.Close();
                OnStartFailed(new StartFailedEventArgs(ex));
                return;
            }

            // This also covers a task still running after the timeout; cancelling the token ends
            // its loop at the next check.
            if (connectTask.Status != TaskStatus.RanToCompletion)
            {
                IsConnecting = false;
                cancellationTokenSource.Cancel();
                _client.Close();
                OnStartFailed(new StartFailedEventArgs(new QrZahlteilServiceApiException(string.Format(QrZahlteilServiceRes.ConnectTimeout, timeout))));
                return;
            }

            IsConnecting = false;
            // Handlers are attached only after a successful connect. As a result, closing a failed
            // client raises no Close event, and no message is handled before Register is sent.
            _client.OnMessage += _client_OnMessage;
            _client.OnClose += _client_OnClose;
            Register(deviceName, productVersion);

            // Any earlier timer is stopped first, so repeated starts do not leave several timers
            // pinging.
            StopKeepAlive();
            if (KeepAlive.TotalSeconds > 0)
            {
                StartKeepAlive();
            }
        }

        private void StopKeepAlive()
        {
            if (_keepAliveTimer != null)
            {
                _keepAliveTimer.Stop();
                _keepAliveTimer = null;
            }
        }

        private void StartKeepAlive()
        {
            _keepAliveTimer = new System.Timers.Timer(KeepAlive.TotalMilliseconds)
            {
                AutoReset = true
            };
            // Runs on a timer thread. While the socket is closed, pings are skipped but the timer
            // keeps running.
            _keepAliveTimer.Elapsed += (a, b) =>
            {
                if (IsClosed)
                {
                    return;
                }
                var ping = new
                {
                    service = Command.ServiceIdentifier,
                    version = Version,
                    command = Command.Ping
                };
                _client.Send(JsonConvert.SerializeObject(ping));
            };
            _keepAliveTimer.Start();
        }

        private void SetProxyServer()
        {
            if (ProxyServerUrl == null)
            {
                _client.SetProxy(null, null, null);
                return;
            }

            _client.SetProxy(ProxyServerUrl.OriginalString, ProxyServerUsername, ProxyServerPassword);
        }

        private void Register(string deviceName, string productVersion)
        {
            // Only the inner data object is encrypted. The envelope with keys, flags and version
            // stays plain JSON, and isEncrypted states which form the data has.
            object PrepareRequestData(object request)
            {
                if (!IsEncrypted)
                {
                    return request;
                }

                return Utils.ToBase64(Encryption.Encrypt(JsonConvert.SerializeObject(request)));
            }

            // The device name is sent base64-encoded, the same form in which the pairing-completed
            // message returns the scanner name.
            var data = new { deviceName = Utils.ToBase64(deviceName) };
            // A missing identification key is sent as an empty string, and the NoPictures format
            // is sent as null.
            var register = new
            {
                service = Command.ServiceIdentifier,
                version = Version,
                command = Command.Register,
                sessionId = _sessionId,
                apiKey = _apiKey,
                identificationKey = IdentificationKey ?? string.Empty,
                pictureFormat = PictureFormatHelper.ToKey(PictureFormat),
                acceptScannedBatch = AcceptScannedBatch,
                isEncrypted = IsEncrypted,
                licenseKey = LicenseKey,
                productVersion = productVersion,
                data = PrepareRequestData(data)
            };
            _client.Send(JsonConvert.SerializeObject(register));
        }

        /// <summary>
        /// Stops the API gracefully.
        /// </summary>
        /// <param name="resetSessionId">If true, the same session ID cannot be reused at the next start.</param>
        public void Stop(bool resetSessionId)
        {
            // The timer is stopped before closing, so no ping is attempted on a closing socket.
            StopKeepAlive();
            _client?.Close();

            if (resetSessionId)
            {
                // With no session ID, the next register request carries null, and the following
                // welcome message supplies the ID of the new session.
                _sessionId = null;
            }
        }

        /// <summary>
        /// A null encryption switches to NoEncryption and ignores the generator. Otherwise a
        /// generator is required, because encrypted welcome messages build their QR code with it.
        /// </summary>
        public void SetEncryption(IEncryption encryption, IQrCodeGenerator qrCodeGenerator)
        {
            if (encryption == null)
            {
                _qrCodeGenerator = null;
                Encryption = new NoEncryption();
                return;
            }

            _qrCodeGenerator = qrCodeGenerator ?? throw new ArgumentNullException(nameof(qrCodeGenerator));
            Encryption = encryption;
        }

        /// <summary>
        /// Each raiser invokes its event only when there are subscribers. It runs on the calling
        /// thread, which for message events is the socket's message callback.
        /// </summary>
        private void OnStartFailed(StartFailedEventArgs e)
        {
            StartFailed?.Invoke(this, e);
        }

        private void OnConnected(ConnectedEventArgs e)
        {
            Connected?.Invoke(this, e);
        }

        private void OnScannerConnected(ScannerConnectedEventArgs e)
        {
            ScannerConnected?.Invoke(this, e);
        }

        private void OnScannerDisconnected(EventArgs e)
        {
            ScannerDisconnected?.Invoke(this, e);
        }

        private void OnScanned(ScannedEventArgs e)
        {
            Scanned?.Invoke(this, e);
        }

        private void OnScannedBatch(ScannedBatchEventArgs e)
        {
            ScannedBatch?.Invoke(this, e);
        }

        private void OnClose(EventArgs e)
        {
            Close?.Invoke(this, e);
        }

        private void OnServerError(ServerErrorEventArgs e)
        {
            ServerError?.Invoke(this, e);
        }
    }
}

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.Controls;
using RenraNex.QrZahlteilScanner.WinUi.GeneralUserMessage;
using RenraNex.QrZahlteilScanner.WinUi.History;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication;
using RenraNex.QrZahlteilScanner.WinUi.ReceivingApplication.AppDetection;
using RenraNex.QrZahlteilScanner.WinUi.ScanOutput;
using RenraNex.QrZahlteilScanner.WinUi.Setting;
using RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing;
using RenraNex.QrZahlteilScanner.WinUi.StructuredData;
using RenraNex.QrZahlteilScanner.WinUi.UsageMode;
using RenraNex.QrZahlteilScanner.WinUi.UserMessage;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// The main window: pairing status, receiving program, scan from screen, recent scans and the
    /// tray icon. Every scan, from the service, the screen or the test data, takes the same way
    /// through OnScanned.
    /// </summary>
    internal class MainForm : Form
    {
        private const int WM_HOTKEY = 0x0312;
        private const int ScanFromScreenHotKeyId = 1;
        private static readonly TimeSpan ScanFromScreenCountdown = TimeSpan.FromSeconds(5);

        [DllImport("user32.dll")]
        private static extern bool RegisterHotKey(IntPtr hWnd, int id, uint fsModifiers, uint vk);

        [DllImport("user32.dll")]
        private static extern bool UnregisterHotKey(IntPtr hWnd, int id);

        private readonly SingleAssemblyComponentResourceManager _mainRes = new SingleAssemblyComponentResourceManager(typeof(MainRes));

        private Settings _settings;
        private QrZahlteilServiceApi _api;
        private BackendReconnecter _reconnecter;
        private LicenseExpirationNotifier _licenseExpirationNotifier;
        private readonly TrialInfo _trialInfo = new TrialInfo();
        private ScanFromScreen _scanFromScreen;
        private ReceiverAppComboBoxHelper _receiverAppHelper;
        private Image _pairingCode;
        private bool _hotKeyRegistered;

        private IContainer components;
        private NotifyIcon notifyIcon;
        private ContextMenuStrip ctxTray;
        private ToolStripMenuItem tsmiOpen;
        private ToolStripMenuItem tsmiScanFromScreen;
        private ToolStripMenuItem tsmiScanFromScreenNow;
        private ToolStripMenuItem tsmiQuickAccess;
        private ToolStripMenuItem tsmiLicenseKey;
        private ToolStripMenuItem tsmiPurchaseLicense;
        private ToolStripMenuItem tsmiAutostart;
        private ToolStripMenuItem tsmiExit;
        private ContextMenuStrip ctxScanFromScreen;
        private ToolStripMenuItem tsmiScanFromScreenButtonNow;
        private ToolStripMenuItem tsmiScanFromScreenFound;
        private GlowingLabel lblStatus;
        private PictureBox picPairingCode;
        private Label lblReceiverApp;
        private ComboBox cboReceiverApp;
        private Label lblReceiverConfigExists;
        private DropDownButton cmdScanFromScreen;
        private NotificationUc notificationUc;
        private ScannedUc scannedUc;
        private Panel pnlTop;

        public IUsageModeParameter UsageModeParameter { get; set; } = new RegularModeParameter();

        public MainForm()
        {
            InitializeComponent();
            Icon = GuiUtils.GetProductIcon();
            notifyIcon.Icon = Icon;
        }

        /// <summary>
        /// Loads the settings, asks for the terms and prepares the connection. Returns false with
        /// the exit code when the program must not start.
        /// </summary>
        public bool Init(out ExitCode exitCode)
        {
            _settings = new Settings();

            // Asked again whenever Agb_VersionId changes. Acceptance is saved at once, so a later
            // start failure does not ask again.
            if (!_settings.Data.IsAgbAccepted(MainRes.Agb_VersionId))
            {
                if (MessageBox.Show(MainRes.Agb_Text, MainRes.MainForm_AppName, MessageBoxButtons.YesNo,
                        MessageBoxIcon.Question) != DialogResult.Yes)
                {
                    exitCode = ExitCode.AgbRejected;
                    return false;
                }

                _settings.Data.UserSpecific.LastAgbId = MainRes.Agb_VersionId;
                _settings.Save();
            }

            _settings.RefreshAutostartConfig();

            try
            {
                InitApi();
            }
            catch (Exception ex)
            {
                // On failure InitUi and Connect never run.
                MessageBox.Show(ex.Message, MainRes.MainForm_AppName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                exitCode = ExitCode.InternalError;
                return false;
            }

            // InitUi comes before Connect, because the connect events use _scanFromScreen and
            // _licenseExpirationNotifier, which InitUi creates.
            InitUi();
            Connect();

            exitCode = ExitCode.Success;
            return true;
        }

        /// <summary>
        /// Any other setting starts the window hidden, showing only the tray icon.
        /// </summary>
        public bool IsVisibleOnStartup()
        {
            switch (_settings.Data.StartupVisibility)
            {
                case FormVisibility.Normal:
                    return true;
                case FormVisibility.Minimized:
                    WindowState = FormWindowState.Minimized;
                    return true;
                default:
                    return false;
            }
        }

        internal void ShowFromTray()
        {
            Show();
            WindowState = FormWindowState.Normal;
            Activate();
        }

        private void InitApi()
        {
            var data = _settings.Data;
            // A missing API key is passed as an empty string.
            _api = new QrZahlteilServiceApi(data.ApiKeyProvider.Get() ?? string.Empty, data.SessionId, data.ServiceUrl)
            {
                LicenseKey = data.LicenseKeyProvider.Get(),
                IdentificationKey = data.IdentificationKeyProvider.Get(),
                PictureFormat = data.PictureFormat,
                AcceptScannedBatch = UsageModeParameter.AcceptScannedBatch
            };

            var proxy = data.ProxyServer;
            // The proxy is used only when it has a URL. Its username and password are ignored
            // otherwise.
            if (proxy?.Url != null)
            {
                _api.ProxyServerUrl = proxy.Url;
                _api.ProxyServerUsername = proxy.Username;
                _api.ProxyServerPassword = proxy.Password;
            }

            if (data.UserSpecific.EncryptionAlgo != EncryptionAlgo.Unencrypted)
            {
                // Key and IV are created once and saved, so later starts reuse the same ones.
                if (data.Secret == null || data.Iv == null)
                {
                    data.UserSpecific.Secret = QrZahlteilService.Utils.CreateSecret(32);
                    data.UserSpecific.IV = QrZahlteilService.Utils.CreateSecret(16);
                    _settings.Save();
                }

                _api.SetEncryption(new AesEncryption(data.Secret, data.Iv), new QrCodeGenerator());
            }

            // The service raises its events on websocket threads; the window handles them on its
            // own thread.
            _api.Connected += (s, e) => OnUiThread(() => Api_Connected(e));
            _api.ScannerConnected += (s, e) => OnUiThread(() => SetStatus(string.Format(MainRes.MainForm_ConnectedWith, e.ScannerName), null));
            _api.ScannerDisconnected += (s, e) => OnUiThread(() => SetStatus(MainRes.StartScreenUc_ScanPairingCode, _pairingCode));
            _api.Scanned += (s, e) => OnUiThread(() => OnScanned(new[] { e.Data }));
            _api.ScannedBatch += (s, e) => OnUiThread(() => OnScanned(e.Data));
            _api.ServerError += (s, e) => OnUiThread(() => notificationUc.Show(MainRes.ServiceErrorOccured + Environment.NewLine + (e.Text ?? e.Key), MainRes.ServiceErrorOccuredTitle));
            _api.StartFailed += (s, e) => OnUiThread(() => SetStatus(MainRes.MainForm_Disconnected + Environment.NewLine + e.Exception.Message, null));
            _api.Close += (s, e) => OnUiThread(() => SetStatus(MainRes.MainForm_Disconnected, null));

            _reconnecter = new BackendReconnecter(_api);
            // Connect starts on a pool thread, so calling it from outside the UI thread is fine.
            _reconnecter.ShouldConnect += (s, e) => Connect();
            _reconnecter.ReconnectFailed += (s, e) =>
            {
                // The next server of the failover list, with its keep-alive.
                var server = new FailoverProvider(_settings.Data.ServiceUrl).Get(_api.ServiceUri);
                // The server is switched before reconnecting.
                _api.ServiceUri = server.Uri;
                _api.KeepAlive = server.KeepAlive;
                Connect();
            };
        }

        private void InitUi()
        {
            Text = MainRes.MainForm_AppName;
            notifyIcon.Visible = true;
            scannedUc.Init(_settings);
            scannedUc.Send += (s, e) => OnSendAgain(e.Data);

            _licenseExpirationNotifier = new LicenseExpirationNotifier(notifyIcon, notificationUc);
            notificationUc.CloseClicked += notificationUc_CloseClicked;

            _scanFromScreen = new ScanFromScreen(_settings, new[] { tsmiScanFromScreen, tsmiScanFromScreenFound });
            _scanFromScreen.Click += (s, e) => OnScanned(new[] { e.Data });

            _receiverAppHelper = new ReceiverAppComboBoxHelper(cboReceiverApp, _settings.AppRepo);
            _receiverAppHelper.Fill();
            _receiverAppHelper.LoadSelected(_settings.Data.HasReceivingAppId, _settings.Data.ReceivingAppId);
            cboReceiverApp.Enabled = !_settings.Data.IsPredefinedReceivingAppId;
            lblReceiverConfigExists.Visible = _settings.ExistsReceiverConfigFile();
            RefreshQuickAccess();

            tsmiAutostart.Checked = _settings.Data.AutostartEnabled;
            tsmiAutostart.Enabled = !_settings.Data.IsPredefinedAutostartEnabled;

            if (!_settings.Data.IsFullVersion && !_settings.Data.UserSpecific.UserMessageSeen(UserMessageId.Fullversion))
            {
                ShowOnceOnlyNotice(_mainRes.GetString("MainForm_FullversionNotice"), MainRes.MainForm_Vollversion, UserMessageIdHelper.ToKey(UserMessageId.Fullversion));
            }

            SetStatus(MainRes.StartScreenUc_ConnectingServer, null);
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            RegisterScanFromScreenHotKey();
            ShowGeneralMessages();

            if (UsageModeParameter.TestData)
            {
                // Posted, so it runs once the message loop has started.
                BeginInvoke(new Action(() => OnScanned(new[] { new ScannedData(ScannedType.QrCode, MainRes.Test_QrBill) })));
            }
        }

        private void OnUiThread(Action action)
        {
            // Events can still come after the window is disposed. Invoking on it would fail, so
            // they are dropped.
            if (IsDisposed)
            {
                return;
            }

            BeginInvoke(action);
        }

        private void Connect()
        {
            // Start runs off the UI thread so the window stays responsive. Its results come back
            // through the events.
            Task.Run(() => _api.Start());
        }

        private void Restart()
        {
            // Marks the stop as intended before Stop is called, as ExitApplication does.
            _reconnecter.ManuallyStopped = true;
            _api.Stop(false);
            Connect();
        }

        private void Api_Connected(ConnectedEventArgs e)
        {
            // Saved so the next start passes this session id to the API.
            _settings.Data.UserSpecific.SessionId = e.SessionId;
            _settings.Save();
            _pairingCode = e.QrCode;
            SetStatus(MainRes.StartScreenUc_ScanPairingCode, _pairingCode);

            ApplyTrialLimits(e.CustomParameter);

            _scanFromScreen.LicensedUntil = _api.LicensedUntil;
            _licenseExpirationNotifier.LicensedUntil = _api.LicensedUntil;
            _licenseExpirationNotifier.IsPaymentConfirmed = _api.IsPaymentConfirmed;
            _licenseExpirationNotifier.LicenseKey = _settings.Data.HasLicenseKey()
                ? new Setting.LicenseKey(_settings.Data.LicenseKeyProvider.Get())
                : null;
            _licenseExpirationNotifier.ShowIfNeeded();
        }

        private void ApplyTrialLimits(Dictionary<string, string> customParameter)
        {
            // A missing key keeps the earlier value. A value that does not parse throws on the UI
            // thread.
            if (customParameter.TryGetValue("maxScansPerMonth", out var maxScans))
            {
                _trialInfo.MaxScansPerMonth = int.Parse(maxScans, CultureInfo.InvariantCulture);
            }

            if (customParameter.TryGetValue("maxScansPerMonthStartingAt", out var maxScansStart))
            {
                _trialInfo.MaxScansPerMonthStartingAt = DateTime.Parse(maxScansStart, CultureInfo.InvariantCulture);
            }

            if (customParameter.TryGetValue("trialDaysStartingAt", out var trialStart))
            {
                _trialInfo.TrialDaysStartingAt = DateTime.Parse(trialStart, CultureInfo.InvariantCulture);
            }
        }

        private void SetStatus(string text, Image pairingCode)
        {
            lblStatus.Text = text;
            // A copy: the generated code has a resolution of 0 DPI, which Mono does not draw.
            picPairingCode.Image = pairingCode == null ? null : new Bitmap(pairingCode);
            // NotifyIcon.Text throws when longer than 63 characters.
            notifyIcon.Text = Truncate(MainRes.MainForm_AppName + " - " + text, 63);
        }

        private static string Truncate(string text, int length) => text.Length <= length ? text : text.Substring(0, length);

        /// <summary>
        /// The one way of every scan: licence and trial gate, history, list, auto-save, the usage
        /// mode's output and, in the regular mode, the receiving program.
        /// </summary>
        private void OnScanned(ScannedData[] scans)
        {
            // Checked one by one, so each scan of a batch counts the ones kept before it.
            var accepted = new List<ScannedData>();
            // Where is lazy, so each scan's check runs after the previous kept scan is already in
            // the history.
            foreach (var data in scans.Where(PassesLicenseOrTrial))
            {
                // The history is written first, so a scan counts for the trial even if a later
                // step throws.
                AddToHistory(_settings, data);
                accepted.Add(data);
                scannedUc.OnScanned(data);
                AutoSave(data);
                ShowQrBillCcNoticeIfNeeded(data);
            }

            // When every scan is rejected, nothing is written and nothing is sent.
            if (accepted.Count == 0)
            {
                return;
            }

            // One output for the whole batch.
            UsageModeParameter.Output.Write(JsonOutput.Create(accepted.ToArray()));
            if (UsageModeParameter.CloseAfterScan)
            {
                // Close-after-scan modes exit here, before anything is sent to the receiving
                // program.
                ExitApplication();
                return;
            }

            if (UsageModeParameter is RegularModeParameter)
            {
                SendToApp(accepted.ToArray());
            }
        }

        private void OnSendAgain(ScannedData data)
        {
            // A resend is gated again but not added to the history, so it does not count as a new
            // scan.
            if (PassesLicenseOrTrial(data))
            {
                SendToApp(new[] { data });
            }
        }

        private bool PassesLicenseOrTrial(ScannedData data)
        {
            // An active licence skips the trial check and its notices.
            if (Setting.LicenseKey.IsActive(_api.LicensedUntil))
            {
                return true;
            }

            // Refreshed for every scan, so it sees the scans added just before.
            _trialInfo.Refresh(_settings);
            if (_trialInfo.HasTrialEnded)
            {
                _licenseExpirationNotifier.ShowTrialEnded(_trialInfo);
                return false;
            }

            _licenseExpirationNotifier.ShowTrialEndingSoonIfNeeded(_trialInfo);
            return true;
        }

        /// <summary>
        /// Saves the scan in History.json and keeps the encrypted hash of that file and its shadow
        /// copy up to date, so an edited history is found by the trial check.
        /// </summary>
        internal static void AddToHistory(Settings settings, ScannedData data)
        {
            var scan = new Scan(data.Type, DateTime.Now);
            if (settings.Data.PersistDebtorAddress)
            {
                scan.DebtorAddress = StructuredDataFactory.Create(data).GetDebtorAddressOrNull();
            }

            var persister = new JsonScanPersister();
            var history = new RecentScans(persister.Load());
            history.Add(scan);
            // Created first, so the very first scan can write its file.
            Directory.CreateDirectory(Settings.GetDirectory());
            persister.Save(history.Items);

            var encrypted = settings.Data.UserSpecific.Decrypt();
            // Only the very first scan sets this. Later scans keep it.
            encrypted.FirstScanAt = encrypted.FirstScanAt ?? scan.ScannedAt;
            // The hash is computed after the file is saved, so it matches the file on disk.
            // Swapping the two would store the hash of the old file.
            encrypted.ScanHistoryHash = JsonScanPersister.ComputeFileHash();
            settings.Data.UserSpecific.Encrypt(encrypted);
            settings.Save();
            new EncryptedDataHelper(settings).RefreshOrCreateShadowCopy();
        }

        private void AutoSave(ScannedData data)
        {
            if (_settings.TryGetValidAutoSaveDirectory(out var directory))
            {
                StructuredDataFactory.Create(data).SaveAll(directory);
            }
        }

        private async void SendToApp(ScannedData[] scans)
        {
            var app = _settings.GetReceivingApplication(new AppDetector(_settings.AppRepo));
            foreach (var scan in scans)
            {
                var data = scan;
                if (!app.TryGetConfig(data.Type, out var config))
                {
                    config = Config.GetDefault(data.Type);
                }

                // Waits before every scan, including the first.
                await Task.Delay(_settings.Data.UserSpecific.SendToAppDelay);

                // Only QR codes in the non-full version get the ad text. The history and the
                // output above keep the unchanged data.
                if (data.Type == ScannedType.QrCode && !_settings.Data.IsFullVersion
                    && new SwissQrBillModifier(data).TryAppendAdText(out var withAdText))
                {
                    data = withAdText;
                }

                try
                {
                    config.Actions.Perform(data.Raw);
                }
                catch (SendTextException ex)
                {
                    MessageBox.Show(ex.Message, MainRes.MainForm_AppName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return;
                }
            }
        }

        private void ShowQrBillCcNoticeIfNeeded(ScannedData data)
        {
            var key = UserMessageIdHelper.ToKey(UserMessageId.QrBillCc);
            // The cheap checks come first, so the scan is parsed only when the notice can still be
            // shown.
            if (data.Type != ScannedType.QrCode || _settings.Data.UserSpecific.UserMessageSeen(key))
            {
                return;
            }

            var cc = StructuredDataFactory.Create(data).GetQrBillCc();
            if (cc.Length > 0)
            {
                // Only the first entry's SystemId is shown.
                ShowOnceOnlyNotice(string.Format(_mainRes.GetString("MainForm_QrBillCc"), cc[0].SystemId), null, key);
            }
        }

        private void ShowOnceOnlyNotice(string message, string title, string messageId)
        {
            notificationUc.Show(message, title);
            // A null id, as for non-hideable messages, makes closing record nothing.
            notificationUc.MessageId = messageId;
        }

        private void notificationUc_CloseClicked(object sender, EventArgs e)
        {
            if (notificationUc.MessageId == null || _settings.Data.UserSpecific.UserMessageSeen(notificationUc.MessageId))
            {
                return;
            }

            _settings.Data.UserSpecific.UserMessagesSeen.Add(notificationUc.MessageId);
            _settings.Save();
        }

        /// <summary>
        /// Shows the first general notice that fits and was not closed before. A failed download
        /// shows nothing.
        /// </summary>
        private async void ShowGeneralMessages()
        {
            try
            {
                var messages = await new OnlineSource().List();
                var filter = new MessageFilter(CultureInfo.CurrentUICulture.TwoLetterISOLanguageName,
                    _settings.Data.ReceivingAppId, _settings.Data.IsFullVersion);
                var message = filter.Filter(messages)
                    .FirstOrDefault(o => !_settings.Data.UserSpecific.UserMessageSeen(o.Id));
                if (message == null)
                {
                    return;
                }

                ShowOnceOnlyNotice(string.Join(Environment.NewLine, message.Texts), message.Title,
                    message.IsHideable ? message.Id : null);
            }
            catch (Exception)
            {
                // The notices are optional; without a connection there are none.
            }
        }

        private void cboReceiverApp_SelectionChangeCommitted(object sender, EventArgs e)
        {
            SaveReceivingApp(_receiverAppHelper.GetReceivingAppId());
        }

        /// <summary>
        /// Saves the chosen app and keeps the last five distinct choices, newest first, for the
        /// tray's quick access.
        /// </summary>
        private void SaveReceivingApp(string receivingAppId)
        {
            var data = _settings.Data.UserSpecific;
            data.ReceivingAppId = receivingAppId;
            if (receivingAppId != null)
            {
                // For example, [B, A, C] with "a" chosen gives [a, B, C]. The comparison ignores
                // case, and at most five are kept. A null choice leaves the list unchanged.
                data.ReceivingAppIdQuickAccess = new[] { receivingAppId }
                    .Concat(data.ReceivingAppIdQuickAccess.Where(o => o != null && !string.Equals(o, receivingAppId, StringComparison.OrdinalIgnoreCase)))
                    .Take(5)
                    .ToArray();
            }

            _settings.Save();
            RefreshQuickAccess();
        }

        private void RefreshQuickAccess()
        {
            tsmiQuickAccess.DropDownItems.Clear();
            foreach (var id in _settings.Data.UserSpecific.ReceivingAppIdQuickAccess.Where(o => o != null))
            {
                var item = new ToolStripMenuItem(ReceiverAppComboBoxHelper.GetReceivingAppDisplayText(_settings, id));
                // With a predefined app the entries are shown but disabled.
                item.Enabled = !_settings.Data.IsPredefinedReceivingAppId;
                item.Click += (s, e) =>
                {
                    // The combo box is updated first, so it shows the app being saved.
                    _receiverAppHelper.LoadSelected(true, id);
                    SaveReceivingApp(id);
                };
                tsmiQuickAccess.DropDownItems.Add(item);
            }

            tsmiQuickAccess.Enabled = tsmiQuickAccess.DropDownItems.Count > 0;
        }

        private void tsmiScanFromScreenNow_Click(object sender, EventArgs e)
        {
            var countdown = new CountdownTimer(ScanFromScreenCountdown);
            using (var wait = new ScanFromScreenWait(countdown))
            {
                ScannedData[] found = null;
                // Raised on the UI thread. While the screen is scanned the dialog cannot be
                // cancelled, and setting DialogResult closes it.
                countdown.Finished += async (s, args) =>
                {
                    wait.IsCancellable = false;
                    found = await _scanFromScreen.Scan();
                    wait.DialogResult = DialogResult.OK;
                };
                countdown.Start();
                // When the dialog is cancelled the result is not OK and nothing is scanned.
                var result = wait.ShowDialog();
                // Also stops the countdown when the dialog was closed before it ran out.
                countdown.Stop();
                countdown.Dispose();

                if (result == DialogResult.OK)
                {
                    OnFoundOnScreen(found, MainRes.ScanFromScreen_NoneDetected);
                }
            }
        }

        private async void ScanFromScreenByHotKey()
        {
            var found = await _scanFromScreen.Scan();
            OnFoundOnScreen(found, MainRes.ScanFromScreen_NoneDetectedHotKey);
        }

        private void OnFoundOnScreen(ScannedData[] found, string noneFoundText)
        {
            // Null and empty are both reported as nothing found.
            if (found == null || found.Length == 0)
            {
                notificationUc.Show(noneFoundText, MainRes.MainForm_ScanFromScreen);
                return;
            }

            OnScanned(found);
        }

        private void RegisterScanFromScreenHotKey()
        {
            var hotKey = _settings.Data.UserSpecific.ScanFromScreenHotKey;
            if (hotKey == null)
            {
                return;
            }

            // Needs the window handle, which exists by OnLoad. On failure the flag stays false and
            // ExitApplication skips the unregister.
            _hotKeyRegistered = RegisterHotKey(Handle, ScanFromScreenHotKeyId, (uint) hotKey.Modifiers, (uint) hotKey.Key);
        }

        protected override void WndProc(ref Message m)
        {
            if (m.Msg == WM_HOTKEY && m.WParam.ToInt32() == ScanFromScreenHotKeyId)
            {
                ScanFromScreenByHotKey();
            }

            // Every message, the hot key included, still goes on to the base.
            base.WndProc(ref m);
        }

        private void tsmiLicenseKey_Click(object sender, EventArgs e)
        {
            using (var dialog = new LicenseKeyEdit(_settings, _api.LicensedUntil))
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return;
                }
            }

            // The dialog saved the key, so it is reloaded. The restart makes the service use the
            // new key.
            _settings.Data.LicenseKeyProvider.Refresh();
            _api.LicenseKey = _settings.Data.LicenseKeyProvider.Get();
            _licenseExpirationNotifier.ResetLicenseExpirationInfoShown();
            Restart();
        }

        private void tsmiPurchaseLicense_Click(object sender, EventArgs e)
        {
            var builder = new PurchaseUrlBuilder(_settings.Data);
            if (builder.ShowAddressSelector(this, out var address))
            {
                GuiUtils.OpenUrl(builder.Build(address));
            }
        }

        private void tsmiAutostart_Click(object sender, EventArgs e)
        {
            _settings.SetAutostartEnabledSetting(!tsmiAutostart.Checked);
            _settings.Save();
            tsmiAutostart.Checked = _settings.Data.AutostartEnabled;
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Closes not started by the user, such as Application.Exit, go ahead unchanged.
            if (e.CloseReason != CloseReason.UserClosing)
            {
                base.OnFormClosing(e);
                return;
            }

            switch (_settings.Data.ClosedVisibility)
            {
                case FormVisibility.Quit:
                    ExitApplication();
                    break;
                case FormVisibility.Minimized:
                    e.Cancel = true;
                    WindowState = FormWindowState.Minimized;
                    break;
                case FormVisibility.Normal:
                    e.Cancel = true;
                    break;
                // Any other setting hides the window to the tray.
                default:
                    e.Cancel = true;
                    Hide();
                    break;
            }

            base.OnFormClosing(e);
        }

        private void ExitApplication()
        {
            if (_hotKeyRegistered)
            {
                UnregisterHotKey(Handle, ScanFromScreenHotKeyId);
            }

            _reconnecter.ManuallyStopped = true;
            _api.Stop(false);
            notifyIcon.Visible = false;
            Application.Exit();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            notifyIcon = new NotifyIcon(components);
            ctxTray = new ContextMenuStrip(components);
            tsmiOpen = new ToolStripMenuItem(MainRes.MainForm_AppName);
            tsmiScanFromScreen = new ToolStripMenuItem(MainRes.MainForm_ScanFromScreen);
            tsmiScanFromScreenNow = new ToolStripMenuItem(MainRes.MainForm_ScanFromScreen);
            tsmiQuickAccess = new ToolStripMenuItem(MainRes.MainForm_KonfigurationQuickAccess);
            tsmiLicenseKey = new ToolStripMenuItem(MainRes.Assistent_LicenseKey_Title);
            tsmiPurchaseLicense = new ToolStripMenuItem(MainRes.ConnectUc_PurchaseLicenseKey);
            tsmiAutostart = new ToolStripMenuItem(_mainRes.GetString("MainForm_Autostart"));
            tsmiExit = new ToolStripMenuItem(_mainRes.GetString("MainForm_Exit"));
            ctxScanFromScreen = new ContextMenuStrip(components);
            tsmiScanFromScreenButtonNow = new ToolStripMenuItem(MainRes.MainForm_ScanFromScreen);
            tsmiScanFromScreenFound = new ToolStripMenuItem(_mainRes.GetString("MainForm_ScanFromScreenFound"));
            pnlTop = new Panel();
            lblStatus = new GlowingLabel();
            picPairingCode = new PictureBox();
            lblReceiverApp = new Label();
            cboReceiverApp = new ComboBox();
            lblReceiverConfigExists = new Label();
            cmdScanFromScreen = new DropDownButton();
            notificationUc = new NotificationUc();
            scannedUc = new ScannedUc();
            SuspendLayout();
            // 
            // ctxTray
            // 
            tsmiOpen.Font = new Font(tsmiOpen.Font, FontStyle.Bold);
            tsmiOpen.Click += (s, e) => ShowFromTray();
            tsmiScanFromScreenNow.Click += tsmiScanFromScreenNow_Click;
            tsmiScanFromScreen.DropDownItems.Add(tsmiScanFromScreenNow);
            tsmiLicenseKey.Click += tsmiLicenseKey_Click;
            tsmiPurchaseLicense.Click += tsmiPurchaseLicense_Click;
            tsmiAutostart.Click += tsmiAutostart_Click;
            tsmiExit.Click += (s, e) => ExitApplication();
            ctxTray.Items.AddRange(new ToolStripItem[]
            {
                tsmiOpen, tsmiScanFromScreen, tsmiQuickAccess, new ToolStripSeparator(),
                tsmiLicenseKey, tsmiPurchaseLicense, tsmiAutostart, new ToolStripSeparator(), tsmiExit
            });
            // 
            // notifyIcon
            // 
            notifyIcon.ContextMenuStrip = ctxTray;
            notifyIcon.Text = MainRes.MainForm_AppName;
            notifyIcon.DoubleClick += (s, e) => ShowFromTray();
            // 
            // ctxScanFromScreen
            // 
            tsmiScanFromScreenButtonNow.Click += tsmiScanFromScreenNow_Click;
            ctxScanFromScreen.Items.AddRange(new ToolStripItem[] { tsmiScanFromScreenButtonNow, tsmiScanFromScreenFound });
            // 
            // lblStatus
            // 
            lblStatus.Location = new Point(12, 12);
            lblStatus.Size = new Size(380, 40);
            lblStatus.Font = new Font(Font.FontFamily, 10f, FontStyle.Bold);
            // 
            // picPairingCode
            // 
            picPairingCode.Location = new Point(12, 56);
            picPairingCode.Size = new Size(200, 200);
            picPairingCode.SizeMode = PictureBoxSizeMode.Zoom;
            // 
            // lblReceiverApp, cboReceiverApp, lblReceiverConfigExists
            // 
            lblReceiverApp.Text = MainRes.Assistent_ReceiverConfig_Title;
            lblReceiverApp.Location = new Point(224, 56);
            lblReceiverApp.Size = new Size(168, 18);
            cboReceiverApp.Location = new Point(224, 76);
            cboReceiverApp.Size = new Size(168, 21);
            cboReceiverApp.SelectionChangeCommitted += cboReceiverApp_SelectionChangeCommitted;
            lblReceiverConfigExists.Text = MainRes.MainForm_ReceiverConfigExists;
            lblReceiverConfigExists.Location = new Point(224, 100);
            lblReceiverConfigExists.Size = new Size(168, 48);
            // 
            // cmdScanFromScreen
            // 
            cmdScanFromScreen.Text = MainRes.MainForm_ScanFromScreen;
            cmdScanFromScreen.DropDownMenu = ctxScanFromScreen;
            cmdScanFromScreen.Location = new Point(224, 156);
            cmdScanFromScreen.Size = new Size(168, 28);
            // 
            // pnlTop
            // 
            pnlTop.Dock = DockStyle.Top;
            pnlTop.Height = 264;
            pnlTop.Controls.AddRange(new Control[] { lblStatus, picPairingCode, lblReceiverApp, cboReceiverApp, lblReceiverConfigExists, cmdScanFromScreen });
            // 
            // notificationUc
            // 
            notificationUc.Dock = DockStyle.Top;
            // 
            // scannedUc
            // 
            scannedUc.Dock = DockStyle.Fill;
            // 
            // MainForm
            // 
            ClientSize = new Size(404, 520);
            Controls.Add(scannedUc);
            Controls.Add(notificationUc);
            Controls.Add(pnlTop);
            Name = "MainForm";
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    /// <summary>
    /// Claims a loopback port for the running instance. A second start finds the port taken and
    /// connects to it, which brings the first instance's window forward. This works between
    /// processes on Windows and under Mono alike.
    /// </summary>
    internal class SingletonApp : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, Constants.SingleInstancePort);
        private readonly bool _isFirst;

        public SingletonApp()
        {
            try
            {
                _listener.ExclusiveAddressUse = true;
                _listener.Start();
                _isFirst = true;
                new Thread(Listen) { IsBackground = true, Name = "SingletonApp" }.Start();
            }
            catch (SocketException)
            {
                _isFirst = false;
            }
        }

        public bool IsOtherInstanceRunning()
        {
            return !_isFirst;
        }

        public void ShowOtherInstance()
        {
            using (var client = new TcpClient())
            {
                client.Connect(IPAddress.Loopback, Constants.SingleInstancePort);
            }
        }

        private void Listen()
        {
            while (true)
            {
                try
                {
                    // Waits for the second start to close first, so the port is not left waiting
                    // (TIME_WAIT) for the next start of this program.
                    using (var client = _listener.AcceptTcpClient())
                    {
                        client.GetStream().ReadByte();
                    }
                }
                catch (SocketException)
                {
                    // Stopped on dispose.
                    return;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (InvalidOperationException)
                {
                    // Stopped before the thread waited for the next start.
                    return;
                }
                catch (IOException)
                {
                    // The second start went away without closing cleanly; it still asked.
                }

                var mainForm = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                mainForm?.BeginInvoke(new Action(mainForm.ShowFromTray));
            }
        }

        public void Dispose()
        {
            if (_isFirst)
            {
                _listener.Stop();
            }
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using Newtonsoft.Json;
using RenraNex.QrZahlteilScanner.WinUi.Setting;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    public class StartTests
    {
        [Fact]
        public void SecondStartFindsTheFirstInstance()
        {
            // The listener runs on its own thread; what it throws there ends the program.
            Exception thrown = null;
            UnhandledExceptionEventHandler record = (s, e) => thrown = thrown ?? e.ExceptionObject as Exception;
            AppDomain.CurrentDomain.UnhandledException += record;
            var lateStart = new TcpClient();
            try
            {
                using (var first = new SingletonApp())
                {
                    // Fails too while the program itself runs on this machine and holds the port.
                    Assert.False(first.IsOtherInstanceRunning(), $"port {Constants.SingleInstancePort} is taken before the test");
                    using (var second = new SingletonApp())
                    {
                        Assert.True(second.IsOtherInstanceRunning());
                        second.ShowOtherInstance();
                    }

                    // Another start is still connected when the first one ends.
                    lateStart.Connect(IPAddress.Loopback, Constants.SingleInstancePort);
                    Thread.Sleep(300);
                }
                lateStart.Close();

                // Once the first instance has ended, the next start is the first again. Under Mono
                // the port is free only a moment after Dispose returns, so this start may retry
                // for up to two seconds.
                var third = new SingletonApp();
                for (var tries = 0; third.IsOtherInstanceRunning() && tries < 40; tries++)
                {
                    third.Dispose();
                    Thread.Sleep(50);
                    third = new SingletonApp();
                }
                using (third)
                {
                    Assert.False(third.IsOtherInstanceRunning());
                }

                Thread.Sleep(300);
                Assert.Null(thrown);
            }
            finally
            {
                lateStart.Close();
                AppDomain.CurrentDomain.UnhandledException -= record;
            }
        }

        [Fact]
        public void PredefinedVisibilityFallsBackToTray()
        {
            MergedSettings Merged(string predefinedJson) => new MergedSettings(new SettingData(),
                predefinedJson == null ? null : JsonConvert.DeserializeObject<PredefinedSettingData>(predefinedJson));

            Assert.Equal(FormVisibility.MinimizedToTray, Merged(null).StartupVisibility);
            Assert.Equal(FormVisibility.MinimizedToTray, Merged("{}").ClosedVisibility);
            Assert.Equal(FormVisibility.Minimized, Merged("{\"startupVisibility\":\"minimized\"}").StartupVisibility);
            Assert.Equal(FormVisibility.Quit, Merged("{\"closedVisibility\":\"quit\"}").ClosedVisibility);
            Assert.Equal(FormVisibility.MinimizedToTray, Merged("{\"startupVisibility\":\"hidden\"}").StartupVisibility);
        }
    }

    [Collection("Settings folder")]
    public class FailedStartTests
    {
        [Fact]
        public void FailedStartAnsweredNoEndsTheProgram()
        {
            using (new TempSettingsFolder())
            {
                // A cut-off settings file makes the start throw, and the program asks whether to
                // delete the settings.
                Directory.CreateDirectory(Settings.GetDirectory());
                File.WriteAllText(Path.Combine(Settings.GetDirectory(), "settings.json"), "{\"serviceUrl\":");
                var exitCode = -1;
                var program = new Thread(() =>
                {
                    var started = DateTime.Now;
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (var dialog in Application.OpenForms.Cast<Form>().Where(o => o.Modal).ToList())
                        {
                            dialog.DialogResult = DialogResult.No;
                        }

                        // A program that went on without a window is ended here, so the test ends.
                        if (DateTime.Now - started > TimeSpan.FromSeconds(10))
                        {
                            Application.ExitThread();
                        }
                    };
                    timer.Start();
                    exitCode = (int) typeof(MainForm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
                });
                program.SetApartmentState(ApartmentState.STA);
                program.Start();
                program.Join();

                Assert.Equal((int) ExitCode.InternalError, exitCode);
                Assert.True(File.Exists(Path.Combine(Settings.GetDirectory(), "settings.json")));
            }
        }
    }
}

using System;
using System.Threading;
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
            // The listener runs on its own thread; what it throws ends the program.
            Exception thrown = null;
            UnhandledExceptionEventHandler record = (s, e) => thrown = thrown ?? e.ExceptionObject as Exception;
            AppDomain.CurrentDomain.UnhandledException += record;
            using (var first = new SingletonApp())
            {
                // Fails too while the program itself runs on this machine and holds the port.
                Assert.False(first.IsOtherInstanceRunning(), $"port {Constants.SingleInstancePort} is taken before the test");
                using (var second = new SingletonApp())
                {
                    Assert.True(second.IsOtherInstanceRunning());
                    second.ShowOtherInstance();
                }
            }

            // Once the first instance has ended, the next start is the first again.
            using (var third = new SingletonApp())
            {
                Assert.False(third.IsOtherInstanceRunning());
            }

            Thread.Sleep(500);
            AppDomain.CurrentDomain.UnhandledException -= record;
            Assert.Null(thrown);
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
}

/*
 * Starts the scanner's Windows Forms program and returns an ExitCode as the process exit code. It
 * makes the process DPI aware, hooks a dialog for unhandled exceptions, and lets only one instance
 * run: a second start brings the running one forward and ends. The main form gets API-mode
 * parameters with console output when the argument after the usage-mode switch is the API value.
 * The form must pass Init before it is shown. An exception during startup offers to delete the
 * settings directory.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using RenraNex.QrZahlteilScanner.WinUi.ScanOutput;
using RenraNex.QrZahlteilScanner.WinUi.UsageMode;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    static partial class Program
    {
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();

        [STAThread]
        static int Main(string[] args)
        {
            // Must run before any window is created, or windows made earlier keep the old scaling.
            SetProcessDPIAware();
            Application.EnableVisualStyles();
            // Windows Forms only accepts this before the first window is created, so it comes
            // before any form.
            Application.SetCompatibleTextRenderingDefault(false);

            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            using (var singletonApp = new SingletonApp())
            {
                // The instance check happens inside the using, so the singleton stays held for the
                // whole message loop and is released only when Main leaves it.
                if (singletonApp.IsOtherInstanceRunning())
                {
                    singletonApp.ShowOtherInstance();
                    Application.Exit();
                    return (int) ExitCode.OtherInstanceRunning;
                }

                try
                {
                    var mainForm = new MainForm();

                    // For example, with arguments [ParamUsageMode, UsageModeApi,
                    // ParamCloseAfterScan], this branch runs and CloseAfterScan is true. Without
                    // the switch, the form keeps its own default mode.
                    if (GetArg(args, ParamUsageMode) == UsageModeApi)
                    {
                        mainForm.UsageModeParameter = new ApiModeParameter()
                        {
                            CloseAfterScan = IsArgPresent(args, ParamCloseAfterScan),
                            Output = new ConsoleOutput(),
                            TestData = IsArgPresent(args, ParamTestData),
                        };
                    }

                    // Init reports failure through exitCode, which is passed on unchanged as the
                    // process result.
                    if (!mainForm.Init(out ExitCode exitCode))
                    {
                        Application.Exit();
                        return (int) exitCode;
                    }

                    // The form is shown first so its window exists, then hidden again if it should
                    // not be visible at startup.
                    mainForm.Show();

                    if (!mainForm.IsVisibleOnStartup())
                    {
                        mainForm.Hide();
                    }
                }
                catch (Exception exception)
                {
                    var sb = new StringBuilder();
                    sb.AppendLine("Beim Starten des QR-Zahlteil-Scanners ist ein Fehler aufgetreten");
                    sb.AppendLine(Environment.NewLine);
                    sb.AppendLine("Sollen die Einstellungen gelöscht werden?");
                    sb.AppendLine(Environment.NewLine);
                    sb.AppendLine(CreateText(exception));
                    var result = MessageBox.Show(sb.ToString(), CreateTitle(),
                        MessageBoxButtons.YesNoCancel, MessageBoxIcon.Error);
                    // Yes deletes the whole settings directory recursively; No or Cancel keeps
                    // it. Either way the program ends, as there is no form to run.
                    if (DialogResult.Yes == result)
                    {
                        System.IO.Directory.Delete(Settings.GetDirectory(), true);
                        Application.Exit();
                        return (int) ExitCode.SettingsCaused;
                    }

                    Application.Exit();
                    return (int) ExitCode.InternalError;
                }

                // Runs the message loop with no main form, so closing or hiding the form does not
                // end it; only an Application.Exit call does.
                Application.Run();
            }

            return (int) ExitCode.Success;
        }
        
        private static bool IsArgPresent(string[] args, string find)
        {
            // The match is exact and case-sensitive against whole arguments.
            return Array.IndexOf(args, find) >= 0;
        }

        private static string GetArg(string[] args, string find)
        {
            // Only the first occurrence counts. For ["a","b"] and find "b", the index is 1 and 1+1
            // >= 2, so the switch has no value and null is returned.
            var indexOf = Array.IndexOf(args, find);
            if (indexOf < 0)
            {
                return null;
            }

            if (indexOf + 1 >= args.Length)
            {
                return null;
            }

            return args[indexOf + 1];
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception, so other objects are shown through
            // ToString.
            var exception = e.ExceptionObject as Exception;
            MessageBox.Show(exception != null ? CreateText(exception) : e.ExceptionObject?.ToString(),
                CreateTitle(),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        private static string CreateTitle()
        {
            return "QR-Zahlteil-Scanner " + Application.ProductVersion;
        }

        /// <summary>
        /// The text is the message, an empty line, then the stack trace.
        /// </summary>
        private static string CreateText(Exception ex)
        {
            var sb = new StringBuilder();
            sb.AppendLine(ex.Message);
            sb.AppendLine(string.Empty);
            sb.AppendLine(ex.StackTrace);
            return sb.ToString();
        }
    }
}

using System;
using System.IO;
using Xunit;

namespace RenraNex.QrZahlteilScanner.WinUi.Tests
{
    /// <summary>
    /// Tests that read or write the settings folder; they run one at a time and never alongside
    /// other tests, because the folder is chosen by a process-wide environment variable.
    /// </summary>
    [CollectionDefinition("Settings folder", DisableParallelization = true)]
    public class SettingsFolderCollection
    {
    }

    /// <summary>
    /// Tests that create WinForms controls; they run one at a time on the Xvfb display.
    /// </summary>
    [CollectionDefinition("Display", DisableParallelization = true)]
    public class DisplayCollection
    {
    }

    /// <summary>
    /// Points the settings folder (ApplicationData, which Mono takes from XDG_CONFIG_HOME) at a
    /// fresh temporary directory, and puts the variable back and deletes the directory on dispose.
    /// </summary>
    internal sealed class TempSettingsFolder : IDisposable
    {
        private const string Variable = "XDG_CONFIG_HOME";
        private readonly string _previous = Environment.GetEnvironmentVariable(Variable);
        private readonly string _root = Path.Combine(Path.GetTempPath(), "qrzs-tests-" + Guid.NewGuid().ToString("N"));

        public TempSettingsFolder()
        {
            Directory.CreateDirectory(_root);
            Environment.SetEnvironmentVariable(Variable, _root);
            if (!Settings.GetDirectory().StartsWith(_root, StringComparison.Ordinal))
            {
                Dispose();
                throw new InvalidOperationException("XDG_CONFIG_HOME does not redirect the settings folder: " + Settings.GetDirectory());
            }
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable(Variable, _previous);
            if (Directory.Exists(_root))
            {
                Directory.Delete(_root, recursive: true);
            }
        }
    }
}

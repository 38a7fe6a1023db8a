/*
 * Obtains a value by running an external program with a configured path and arguments and taking
 * its standard output, trimmed and with line breaks removed. The result is cached until Refresh
 * runs again, and Set always throws.
 */
using System;
using System.Diagnostics;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting.Licencing
{
    /// <summary>
    /// Runs an executable which prints the license key on stdout
    /// </summary>
    internal class Executable : IValueProvider
    {
        private readonly ValueProviderParameter _parameter;

        private string _licenseKey;

        public const string Key = "program";

        public bool IsEditable => false;

        public Executable(ValueProviderParameter parameter)
        {
            ValidateParameter(parameter);
            _parameter = parameter;
        }

        /// <summary>
        /// Takes the license provider parameter of the user settings. A null settings object or
        /// parameter throws ArgumentNullException, and a parameter without Path throws
        /// ArgumentException.
        /// </summary>
        public Executable(SettingData userSpecific)
        {
            ValidateParameter(userSpecific?.LicenseProviderParameter);
            _parameter = userSpecific?.LicenseProviderParameter;
        }

        private void ValidateParameter(ValueProviderParameter parameter)
        {
            if (parameter == null)
            {
                throw new ArgumentNullException(nameof(parameter));
            }

            if (parameter.Path == null)
            {
                throw new ArgumentException(@"Path to custom executable must be set.");
            }
        }

        public void Refresh()
        {
            var process = Process.Start(new ProcessStartInfo
            {
                FileName = _parameter.Path,
                Arguments = _parameter.Arguments,
                UseShellExecute = false,
                WindowStyle = ProcessWindowStyle.Hidden,
                CreateNoWindow = true,
                RedirectStandardError = true,
                RedirectStandardOutput = true
            });
            // ReSharper disable once PossibleNullReferenceException
            var timeout = TimeSpan.FromSeconds(10);
            // Waits at most 10 seconds (10000 ms) for the program to exit, otherwise throws
            // TimeoutException without reading any output.
            if (!process.WaitForExit(Convert.ToInt32(timeout.TotalMilliseconds)))
            {
                throw new TimeoutException(string.Format(@"License key provider ""{0}"" waits for longer than {1}.", _parameter.Path, timeout));
            }

            var error = process.StandardError.ReadToEnd();
            // Any text on standard error counts as failure, even when the program also printed a
            // value.
            if (!string.IsNullOrEmpty(error))
            {
                throw new LicenseException(_parameter.Path + @" returned error: " + error);
            }

            var output = process.StandardOutput.ReadToEnd();
            // Inner line breaks are removed as well: output 12345, a line break, 67890 and a
            // trailing line break becomes 1234567890.
            _licenseKey = output.Trim().Replace(Environment.NewLine, string.Empty);
        }

        public string Get()
        {
            // Runs the program lazily on first read; an empty output is cached as an empty string
            // and does not cause another run.
            if (_licenseKey == null)
            {
                Refresh();
            }

            return _licenseKey;
        }

        public void Set(string unformatted)
        {
            throw new InvalidOperationException(@"The value of this provider cannot be set.");
        }
    }
}

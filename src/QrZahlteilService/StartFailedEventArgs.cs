using System;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    /// <summary>
    ///     Informationen für den <see cref="QrZahlteilServiceApi.StartFailed"/> Event.
    /// </summary>
    internal class StartFailedEventArgs 
    {
        /// <summary>
        ///     Gefangene Exception welche ursache für den Fehler war.
        /// </summary>
        public Exception Exception { get;  }

        /// <exception cref="ArgumentNullException"><paramref name="exception"/> null.</exception>
        public StartFailedEventArgs(Exception exception)
        {
            // The exception is required; null throws.
            Exception = exception ?? throw new ArgumentNullException(nameof(exception));
        }
    }
}

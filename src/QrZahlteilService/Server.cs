/*
 * Immutable pair of a server address and its keep-alive span, created by the failover provider;
 * ToString returns only the address, so a server prints as its URI.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    public class Server
    {
        /// <exception cref="ArgumentNullException"><paramref name="uri"/> is null.</exception>
        public Server(Uri uri, TimeSpan keepAlive)
        {
            Uri = uri ?? throw new ArgumentNullException(nameof(uri));
            KeepAlive = keepAlive;
        }

        public Uri Uri { get; }

        public TimeSpan KeepAlive { get; }

        public override string ToString()
        {
            return $@"{Uri}";
        }
    }
}

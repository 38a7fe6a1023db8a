/*
 * Carries what the service's welcome message hands to the Connected event: the session ID, the
 * pairing QR image and the custom parameters. All three are required, though the parameter
 * dictionary may be empty.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    internal class ConnectedEventArgs
    {
        public string SessionId { get; }
        public Image QrCode { get; }
        public Dictionary<string, string> CustomParameter { get; }

        public ConnectedEventArgs(string sessionId, Image qrCode, Dictionary<string, string> customParameter)
        {
            SessionId = sessionId ?? throw new ArgumentNullException(nameof(sessionId));
            QrCode = qrCode ?? throw new ArgumentNullException(nameof(qrCode));
            CustomParameter = customParameter ?? throw new ArgumentNullException(nameof(customParameter));
        }
    }
}

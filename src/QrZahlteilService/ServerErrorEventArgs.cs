/*
 * Describes a server error or a version mismatch. Code and key are required, while the text may be
 * null when neither a localized nor a server text exists.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    public class ServerErrorEventArgs
    {
        public string ErrorCode { get; }
        public string Key { get; }
        public string Text { get; }

        public ServerErrorEventArgs(string errorCode, string key, string text)
        {
            ErrorCode = errorCode ?? throw new ArgumentNullException(nameof(errorCode));
            Key = key ?? throw new ArgumentNullException(nameof(key));
            Text = text;
        }
    }
}

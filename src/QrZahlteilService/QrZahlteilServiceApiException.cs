/*
 * Declares an exception type whose constructors only pass a message and an inner exception to
 * Exception.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    public class QrZahlteilServiceApiException : Exception
    {
        public QrZahlteilServiceApiException()
        { }
        public QrZahlteilServiceApiException(string message) : base(message)
        { }
        /// <summary>
        /// Keeps the causing exception available as InnerException.
        /// </summary>
        public QrZahlteilServiceApiException(string message, Exception inner) : base(message, inner)
        { }
    }
}

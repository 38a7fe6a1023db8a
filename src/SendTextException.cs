/*
 * Exception type with the usual three constructors: no arguments, a message, or a message plus an
 * inner exception.
 */
using System;

namespace RenraNex.QrZahlteilScanner.WinUi
{
    [Serializable]
    internal class SendTextException : Exception
    {
        public SendTextException()
        {
        }

        public SendTextException(string message) : base(message)
        {
        }

        public SendTextException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}

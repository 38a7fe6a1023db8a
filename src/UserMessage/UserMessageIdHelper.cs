/*
 * Turns a user message id into its string key through a static lookup table, with Unknown mapped
 * to an empty string.
 */
using System.Collections.Generic;

namespace RenraNex.QrZahlteilScanner.WinUi.UserMessage
{
    /// <summary>
    /// Maps user message ids to the keys stored in userMessagesSeen.
    /// </summary>
    internal static class UserMessageIdHelper
    {
        private static readonly Dictionary<UserMessageId, string> Mapping = new Dictionary<UserMessageId, string>
        {
            { UserMessageId.Unknown, string.Empty },
            { UserMessageId.Fullversion, "fullversion" },
            { UserMessageId.QrBillCc, "qrBillCc" }
        };

        public static string ToKey(UserMessageId value)
        {
            // An id missing from the table makes the indexer throw KeyNotFoundException instead of
            // returning null.
            return Mapping[value];
        }
    }
}

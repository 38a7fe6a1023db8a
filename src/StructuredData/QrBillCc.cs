/*
 * Parses a Swiss QR bill alternative-scheme instruction tagged CC into a system id, a receiver
 * wallet, an optional destination tag and an optional expected currency. The instruction is split
 * on slashes, where backslash-slash stands for a literal slash. Each value is the element that
 * follows its tag. Create returns null unless the split starts with CC, has at least four
 * elements, and both CC and R1 have a following value.
 */
using System;
using System.Collections.Generic;
using Codecrete.SwissQRBill.Generator;

namespace RenraNex.QrZahlteilScanner.WinUi.StructuredData
{
    public class QrBillCc
    {
        // Docs: https://www.billerbox.ch/en/payment-by-invoice-billerbox-qrcode

        public string Raw { get; private set; }

        /// <summary>
        /// Sytem-Provider-ID; e.g.: "lgt"
        /// </summary>
        public string SystemId { get; private set; }

        /// <summary>
        /// Receiver's wallet identifier
        /// </summary>
        public string ReceiverWallet { get; private set; }

        /// <summary>
        /// Destination tag (optional)
        /// </summary>
        public string DestinationTag { get; private set; }

        /// <summary>
        /// Expected currency (optional)
        /// </summary>
        public string ExpectedCurrency { get; private set; }

        public static bool Matches(AlternativeScheme av) => Matches(av.Instruction);

        public static bool Matches(string instruction)
        {
            string[] elements = ToElements(instruction);

            // CC/lgt/R1/abc splits into four elements and matches; CC/lgt/R1 has only three and
            // does not.
            return elements.Length >= 4
                   && elements[0] == "CC";
        }

        private static string[] ToElements(string instruction)
        {
            if (instruction == null)
                return Array.Empty<string>();

            var elements = new List<string>();
            string currentElement = string.Empty;
            for (int i = 0; i < instruction.Length; i++)
            {
                char character = instruction[i];
                if (character == '/')
                {
                    // Each slash closes the current element, so two slashes in a row give an empty
                    // element.
                    elements.Add(currentElement);
                    currentElement = string.Empty;
                    continue;
                }

                // A backslash before a slash escapes it, so a\/b stays one element a/b. A
                // backslash anywhere else is kept as is.
                if (character == '\\' && i + 1 < instruction.Length && instruction[i + 1] == '/')
                {
                    currentElement += '/';
                    i++;
                    continue;
                }

                currentElement += character;
            }

            // A trailing empty element is dropped, so CC/x/ gives two elements, not three.
            if (currentElement.Length > 0)
                elements.Add(currentElement);

            return elements.ToArray();
        }

        public static QrBillCc Create(AlternativeScheme av) => Create(av.Instruction);

        public static QrBillCc Create(string instruction)
        {
            if (!Matches(instruction))
                return null;

            string[] elements = ToElements(instruction);
            string systemId = GetTagValue(elements, "CC");
            string receiverWallet = GetTagValue(elements, "R1");
            if (systemId == null
                || receiverWallet == null)
            {
                return null;
            }

            return new QrBillCc
            {
                Raw = instruction,
                SystemId = systemId.ToUpper(),
                ReceiverWallet = receiverWallet,
                DestinationTag = GetTagValue(elements, "DT"),
                ExpectedCurrency = GetTagValue(elements, "EC"),
            };
        }

        private static string GetTagValue(string[] elements, string tag)
        {
            // Uses the first element equal to the tag, even if that element is really a value. A
            // tag in last position has no value and gives null.
            int tagIndex = Array.IndexOf(elements, tag);
            int valueIndex = tagIndex + 1;
            if (tagIndex != -1 && elements.Length > valueIndex)
                return elements[valueIndex];

            return null;
        }

        public override string ToString() => Raw;
    }
}

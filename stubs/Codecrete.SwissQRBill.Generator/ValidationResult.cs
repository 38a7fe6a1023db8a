// Stand-in for the Codecrete.SwissQRBill.Generator package (written for this project, only the members the program calls).
using System.Collections.Generic;
using System.Linq;

namespace Codecrete.SwissQRBill.Generator
{
    /// <summary>
    /// Outcome of <see cref="QRBill.Validate"/>.
    /// </summary>
    public class ValidationResult
    {
        public List<ValidationMessage> ValidationMessages { get; } = new List<ValidationMessage>();

        /// <summary>False as soon as one message is an error (warnings keep the bill valid).</summary>
        public bool IsValid => ValidationMessages.All(m => m.Type != MessageType.Error);
    }

    public enum MessageType
    {
        Warning,
        Error,
    }

    public class ValidationMessage
    {
        public MessageType Type { get; set; }

        /// <summary>Name of the checked field, e.g. "creditor.name" or "unstructuredMessage".</summary>
        public string Field { get; set; }

        /// <summary>Identifies the rule, e.g. "field_value_too_long".</summary>
        public string MessageKey { get; set; }

        public override string ToString() => $"{Type}: {Field}: {MessageKey}";
    }
}

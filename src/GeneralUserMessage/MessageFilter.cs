/*
 * Keeps only the general messages that fit the current user's language, active receiver
 * configuration and license type, all fixed at construction. A message without Conditions always
 * passes; otherwise every condition in AllFulfilled must hold.
 */
using System.Collections.Generic;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.GeneralUserMessage
{
    internal class MessageFilter
    {
        private readonly string _langShort;
        private readonly string _activeReceiverConfig;
        private readonly string _licenseTypeKey;

        public MessageFilter(string langShort, string activeReceiverConfig, bool isFullVersion)
        {
            _langShort = langShort;
            _activeReceiverConfig = activeReceiverConfig;
            // The bool becomes the FULL or BASIC key so it can be matched directly against
            // Conditions.LicenseKeyTypes.
            _licenseTypeKey = isFullVersion ? Conditions.LicenseTypeKeyFull : Conditions.LicenseTypeKeyBasic;
        }

        public List<GeneralMessage> Filter(List<GeneralMessage> items)
        {
            var resultItems = new List<GeneralMessage>();
            foreach (var generalMessage in items
            )
                if (generalMessage.Conditions == null || AllFulfilled(generalMessage.Conditions))
                    resultItems.Add(generalMessage);
            return resultItems;
        }

        private bool AllFulfilled(Conditions conditions)
        {
            // An empty language condition matches any language; otherwise the match is exact and
            // case-sensitive, so "de" does not match "de-CH".
            if (!string.IsNullOrEmpty(conditions.LangShort) && conditions.LangShort != _langShort
            ) return false;

            // A null active receiver config skips this check, so that user also sees messages
            // limited to particular receivers.
            if (_activeReceiverConfig != null && conditions.ActiveReceiverConfigs.Any() && !conditions.ActiveReceiverConfigs.Contains(_activeReceiverConfig)
            ) return false;

            if (conditions.LicenseKeyTypes.Any() && !conditions.LicenseKeyTypes.Contains(_licenseTypeKey)
            ) return false;

            return true;
        }
    }
}

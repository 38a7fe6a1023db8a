/*
 * Data model for general user messages: each GeneralMessage carries display text, links and
 * optional Conditions that decide which users see it. Conditions holds a language, receiver
 * configurations and license key types; the two static keys name the license types that
 * MessageFilter compares with LicenseKeyTypes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.GeneralUserMessage
{
    public class Conditions
    {
        public static readonly string LicenseTypeKeyBasic = "BASIC";

        public static readonly string LicenseTypeKeyFull = "FULL";

        public string LangShort { get; set; }

        /// <summary>
        /// An empty list puts no restriction on the active receiver configuration; the same holds
        /// for LicenseKeyTypes.
        /// </summary>
        public List<string> ActiveReceiverConfigs { get; } = new List<string>();

        public List<string> LicenseKeyTypes { get; } = new List<string>();

        public override string ToString()
        {
            return "Language: " + LangShort + ", Receivers: " + string.Join(";", ActiveReceiverConfigs.ToArray());
        }
    }

    public class GeneralMessage
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string SubTitle { get; set; }

        public bool IsHideable { get; internal set; }

        public Conditions Conditions { get; set; }

        public List<string> Texts { get; } = new List<string>();

        public List<GeneralMessageLink> Links { get; } = new List<GeneralMessageLink>();
    }

    public class GeneralMessageLink
    {
        public string Caption { get; set; }

        public Uri Url { get; set; }
    }
}

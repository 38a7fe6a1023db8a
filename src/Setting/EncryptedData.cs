using System;
using Newtonsoft.Json;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.Setting
{
    /// <summary>
    /// JsonObject with interal state data, which is readonly and encrypted.
    /// </summary>
    internal class EncryptedData
    {
        /// <summary>
        /// The first ever stored scan. Warning: This ^date may differ from the stored scan inside of the scan-history.
        /// This value must not get exceeded and must not get renewed even the history wasn't resetted. Has
        /// the function of an internal stopper.  
        /// </summary>
        [JsonProperty(PropertyName = "firstScanAt")]
        public DateTime? FirstScanAt { get; set; }

        /// <summary>
        /// Binary view of ScanHistoryHashHex. Each get decodes a new array, and setting null clears
        /// the hex.
        /// </summary>
        [JsonIgnore]
        public byte[] ScanHistoryHash
        {
            get
            {
                return ScanHistoryHashHex == null ? null : Utils.FromHex(ScanHistoryHashHex);
            }
            set
            {
                ScanHistoryHashHex = value == null ? null : Utils.ToHex(value);
            }
        }

        /// <summary>
        /// Private yet serialized, because Newtonsoft.Json includes non-public members marked with
        /// JsonProperty.
        /// </summary>
        [JsonProperty(PropertyName = "scanHistoryHash")]
        string ScanHistoryHashHex { get; set; }
        
        /// <summary>
        /// Either value alone counts, so an empty history (FirstScanAt null) is still initialized
        /// once the hash is set.
        /// </summary>
        [JsonIgnore]
        public bool IsInitialized { get { return FirstScanAt != null || ScanHistoryHash != null; } }
    }
}

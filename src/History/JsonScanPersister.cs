/*
 * Keeps the scan history as a JSON array in History.json inside the settings directory. Each Scan
 * becomes an object with Type, ScannedAt and an optional DebtorAddress, and is turned back into a
 * Scan on load. Save rewrites the whole file from the given array. Load returns an empty array
 * when the file does not exist. ComputeFileHash and IsOlderThan report on the file itself without
 * reading its scans.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using RenraNex.QrZahlteilScanner.WinUi.Setting;

namespace RenraNex.QrZahlteilScanner.WinUi.History
{
    internal class JsonScanPersister
    {
        public Scan[] Load()
        {
            if (!ExistsHistory()) return new Scan[0];

            var items = new List<Scan>();
            foreach (var jToken in JArray.Parse(File.ReadAllText(GetPath()))
            ) items.Add(ToScan(jToken));

            return items.ToArray();
        }

        private static string GetPath()
        {
            return Path.Combine(Settings.GetDirectory(), "History.json");
        }

        internal static bool ExistsHistory()
        {
            return File.Exists(GetPath());
        }

        public void Save(Scan[] items)
        {
            var array = new JArray();
            foreach (var scan in items
            ) array.Add(ToJson(scan));

            File.WriteAllText(GetPath(), array.ToString());
        }

        private Scan ToScan(JToken item)
        {
            // Type holds the string that ToJson(ScannedType) wrote, such as "qr-code", and
            // ScannedTypeHelper.Convert maps it back.
            var scan = new Scan(ScannedTypeHelper.Convert(item["Type"].Value<string>()), item["ScannedAt"].Value<System.DateTime>());
            var address = item["DebtorAddress"];
            // Save writes a missing address as JSON null, which has no values, so HasValues keeps
            // it from being read as an address.
            if (address != null && address.HasValues
            ) scan.DebtorAddress = new SwissQrBillAddress(address["Name"].Value<string>(), address["Street"].Value<string>(), address["Zip"].Value<string>(), address["City"].Value<string>());

            return scan;
        }

        private JToken ToJson(Scan item)
        {
            var json = new JObject();
            json["Type"] = ToJson(item.Type);
            json["ScannedAt"] = item.ScannedAt;
            json["DebtorAddress"] = ToJson(item.DebtorAddress);
            return json;
        }

        private static JObject ToJson(SwissQrBillAddress address)
        {
            if (address == null) return null;

            var json = new JObject();
            json["Name"] = address.Name;
            json["Street"] = address.Street;
            json["Zip"] = address.Zip;
            json["City"] = address.City;
            return json;
        }

        private string ToJson(ScannedType type)
        {
            // Only QrCode and Kodierzeile have a string here; any other ScannedType makes the
            // indexer throw KeyNotFoundException.
            return new Dictionary<ScannedType, string>
            {
                {
                    ScannedType.QrCode,
                    "qr-code"
                },
                {
                    ScannedType.Kodierzeile,
                    "kodierzeile"
                }
            }[type];
        }

        public static byte[] ComputeFileHash()
        {
            return FileHash.ComputeHash(GetPath());
        }

        internal static bool IsOlderThan(System.TimeSpan duration)
        {
            var fileInfo = new FileInfo(GetPath());
            // Age is measured from the file's creation time, not its last write; a missing file
            // never counts as older.
            return fileInfo.Exists && System.DateTime.Now - fileInfo.CreationTime >= duration;
        }
    }
}

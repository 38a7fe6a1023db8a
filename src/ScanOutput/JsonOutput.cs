/*
 * Builds the JSON payload for one or more scans. The payload has an app node with the product
 * version and an event node. With exactly one scan, the event's data node holds it; otherwise the
 * meta node holds the list of all scans. Each scan becomes an object with an event code, the scan
 * type, the Base64 raw code, Base64 pictures and an optional Base64 PDF.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;

namespace RenraNex.QrZahlteilScanner.WinUi.ScanOutput
{
    internal class JsonOutput
    {
        /// <summary>
        /// Public field holding the built tree; callers read the result here. The constructor
        /// rejects null.
        /// </summary>
        public JObject Data;

        private JsonOutput(JObject data)
        {
            Data = data ?? throw new ArgumentNullException("data");
        }

        internal static JsonOutput Create(ScannedData data) => Create(new[] {data});
        internal static JsonOutput Create(ScannedData[] list)
        {
            // App
            JObject appNode = new JObject
            {
                {ApiResponseProtocolClass.VersionNumber, Application.ProductVersion}, 
            }; 

            // App - Event
            JObject eventNode = new JObject();
            appNode.Add(ApiResponseProtocolClass.EventNodeName, eventNode);
            // Exactly one scan goes into the data node. With zero or several scans, data is null
            // and the scans go to meta instead, so two scans give data null and meta [scan1,
            // scan2].
            JObject data = list.Length == 1 ? CreateData(list[0]) : null;
            eventNode.Add(ApiResponseProtocolClass.DataNodeName, data);

            // App - Event - Meta 
            JArray dataList = new JArray();
            foreach (ScannedData d in list)
                dataList.Add(CreateData(d));
            // When there is exactly one, don't add because it will be written regularly into the data node.
            eventNode.Add(ApiResponseProtocolClass.MetaNodeName, list.Length == 1 ? null : dataList);
            
            // The tree is passed through JToken.FromObject before wrapping. The cast holds because
            // the input is a JObject.
            return new JsonOutput((JObject)JToken.FromObject(appNode));
        }
        
        private static JObject CreateData(ScannedData data)
        {
            JArray picturesNode = new JArray();
            foreach (Image image in data.Pictures)
                picturesNode.Add(Utils.ToBase64(image));
            

            // Pdf is null in the JSON when the scan has no PDF or an empty one.
            JObject dataNode = new JObject
            {
                { ApiResponseProtocolClass.EventNameClass, (int)ApiResponseProtocol.Reference},
                { ApiResponseProtocolClass.ScanTypeClass, ScannedTypeHelper.FromType(data.Type)},
                {
                    ApiResponseProtocolClass.QrCodeClass, Utils.ToBase64(data.Raw)
                },
                {
                    ApiResponseProtocolClass.PicturesNodeName, picturesNode
                },
                {
                    ApiResponseProtocolClass.PdfClass,
                    data.Pdf is { Length: > 0 } ? Utils.ToBase64(data.Pdf) : null
                }
            };
            return dataNode;
        }
    }
}

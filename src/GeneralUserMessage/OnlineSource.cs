/*
 * Downloads a JSON array of general messages from a fixed web address and maps each element to a
 * GeneralMessage with its Conditions and Links. List awaits the whole download, parses it as one
 * array, then converts element by element. A network error, a timeout, malformed JSON or one bad
 * element makes the whole call fail, and no partial list is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace RenraNex.QrZahlteilScanner.WinUi.GeneralUserMessage
{
    internal class OnlineSource
    {
        private static readonly Uri _uri = new Uri("https://messages.example/general-user-messages/api/v1/messages.json");
        public async Task<List<GeneralMessage>> List()
        {
            string json = await LoadJson();
            var array = JArray.Parse(json);
            var items = new List<GeneralMessage>();
            foreach (var jtoken in array
            ) items.Add(ToMessage(jtoken));

            return items;
        }

        private async Task<string> LoadJson()
        {
            using (var client = new HttpClient())
            {
                // The three-second timeout makes a slow server end in an exception rather than
                // holding up the caller.
                client.Timeout = TimeSpan.FromSeconds(3.0);
                return await client.GetStringAsync(_uri);
            }
        }

        private GeneralMessage ToMessage(JToken json)
        {
            var message = new GeneralMessage();
            if (json["Conditions"] != null)
                message.Conditions = ToConditions(json["Conditions"]);
            // Id, Title, SubTitle and Texts are read without a null check and are treated as
            // required, while Conditions, IsHideable and Links are checked first and may be
            // absent.
            message.Id = json["Id"].Value<string>();
            message.Title = json["Title"].Value<string>();
            message.SubTitle = json["SubTitle"].Value<string>();
            // A missing or null IsHideable defaults to true, so a message can be hidden unless the
            // source says false.
            var isHideable = json["IsHideable"]?.Value<bool?>();
            message.IsHideable = isHideable ?? true;
            foreach (var jtoken in json["Texts"].ToArray()
            ) message.Texts.Add(jtoken.Value<string>());

            if (json["Links"] != null
            ) foreach (var jtoken in json["Links"].ToArray()) message.Links.Add(ToLink(jtoken));

            return message;
        }

        private Conditions ToConditions(JToken json)
        {
            var conditions = new Conditions();
            if (json["LangShort"] != null
            ) conditions.LangShort = json["LangShort"].Value<string>();
            if (json["ActiveReceiverConfigs"] != null
            ) foreach (var jtoken in json["ActiveReceiverConfigs"].ToArray()) conditions.ActiveReceiverConfigs.Add(jtoken.Value<string>());
            if (json["LicenseKeyTypes"] != null
            ) foreach (var jtoken in json["LicenseKeyTypes"].ToArray()) conditions.LicenseKeyTypes.Add(jtoken.Value<string>());
            return conditions;
        }

        private GeneralMessageLink ToLink(JToken json)
        {
            var link = new GeneralMessageLink();
            link.Caption = json["Caption"].Value<string>();
            // A relative or malformed Url string makes new Uri throw, which fails the whole List
            // call.
            link.Url = new Uri(json["Url"].Value<string>());
            return link;
        }
    }
}

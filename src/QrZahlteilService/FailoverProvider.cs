/*
 * Chooses the next server to contact when rotating through failover servers. Get downloads a JSON
 * array of servers with a ten-second timeout through the optional Proxy. If the download throws,
 * it uses the two built-in servers from resources instead. It puts the default server first, then
 * returns the entry after the caller's current address, wrapping back to the default.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.Properties;

namespace RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService
{
    public class FailoverProvider
    {
        /// <summary>
        /// Used only when the download fails; the first entry keeps a 60-second KeepAlive, the
        /// second none.
        /// </summary>
        private static readonly Server[] FallbackServers = {
            new Server(new Uri(Resources.FailoverServer01), TimeSpan.FromSeconds(60)),
            new Server(new Uri(Resources.FailoverServer02), TimeSpan.Zero)
        };

        private readonly Server _defaultServer;

        public IWebProxy Proxy { get; set; }

        /// <exception cref="ArgumentNullException"><paramref name="defaultServiceUri"/> null.</exception>
        public FailoverProvider(Uri defaultServiceUri)
        {
            if (defaultServiceUri == null)
                throw new ArgumentNullException(nameof(defaultServiceUri));

            _defaultServer = new Server(defaultServiceUri, TimeSpan.Zero);
        }

        public Server Get(Uri current)
        {
            // A downloaded empty array makes an empty list, so only the default server is
            // returned. A failed download returns null and selects the built-in list. A new list
            // is copied from the static array so the Insert below leaves FallbackServers
            // untouched.
            var servers = GetServersFromWebSource() ?? new List<Server>(FallbackServers);
            if (servers.Count == 0)
                return _defaultServer;

            // Always add the default server
            servers.Insert(0, _defaultServer);

            // Matching compares the Uri values. With default D and downloaded A, B the list is D,
            // A, B: current A returns B, and current B wraps to D.
            var currentIndex = Array.IndexOf(servers.Select(o => o.Uri).ToArray(), current);
            var isLast = currentIndex + 1 >= servers.Count;

            // Bei -1 (ausgehend vom defaultServer) oder wenn current das letzte Element war, gebe den
            // ersten. Da das immer(sollte es zumindest) der defaultServer sein, spielt dies keine Rolle.
            if (currentIndex == -1 | isLast) 
                return servers.First();

            return servers[currentIndex + 1];
        }

        private List<Server> GetServersFromWebSource()
        {
            const string url = @"https://servers.example/failover.json";
            var request = (HttpWebRequest)WebRequest.Create(url);
            request.Timeout = 10000;
            request.Proxy = Proxy ?? request.Proxy;

            try
            {
                using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                {
                    var json = JArray.Parse(reader.ReadToEnd());
                    if (json.Count == 0)
                        return new List<Server>();

                    var servers = new List<Server>();
                    for (var i = 0; i < json.Count; i++)
                    {
                        // An element that is not a JSON object fails this cast, and the catch then
                        // sends Get to the built-in list.
                        servers.Add(CreateServer((JObject)json[i]));
                    }

                    return servers;
                }
            }
            catch
            {
                // Ignored, if something went wrong, use the fallback server list.
            }
            return null;
        }

        private static Server CreateServer(JObject json)
        {
            var url = new Uri(json[Resources.Server].Value<string>());
            var keepAlive = TimeSpan.Zero;
            if (json.ContainsKey(Resources.KeepAlive))
            {
                var seconds = json[Resources.KeepAlive].Value<long>();
                // Zero or negative seconds both mean no keep-alive.
                keepAlive = seconds > 0 ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
            }
            return new Server(url, keepAlive);
        }
    }
}

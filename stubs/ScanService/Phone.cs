// Stand-in for the scanning service (cloud server) and the smartphone scanner app, written for
// this project: the phone side. It connects to the service's "/scanner" path, sends one command
// for a session and waits for the service's acknowledgement.
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using RenraNex.QrZahlteilScanner.WinUi.QrZahlteilService;
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Authentication;
using System.Text;
using System.Threading;
using WebSocketSharp;

namespace RenraNex.QrZahlteilScanner.WinUi.Stubs.ScanService
{
    internal static class Phone
    {
        private static readonly TimeSpan AckTimeout = TimeSpan.FromSeconds(10);

        public static int Run(Options phone, string action, Options options)
        {
            var url = new Uri(new Uri(phone.Require("url")), "scanner");
            var sessionId = phone.Require("session");
            var key = phone.Get("key");
            var iv = phone.Get("iv");
            if ((key == null) != (iv == null))
            {
                throw new UsageException("--key and --iv go together");
            }
            // The same scheme as the program: AES-CBC, base64 of the ciphertext of the JSON text.
            var encryption = key == null ? null : new AesEncryption(Utils.FromHex(key), Utils.FromHex(iv));

            JToken Seal(JObject data)
            {
                if (encryption == null)
                {
                    return data;
                }
                return Utils.ToBase64(encryption.Encrypt(data.ToString(Formatting.None)));
            }

            var command = new JObject
            {
                ["command"] = action,
                ["sessionId"] = sessionId,
                ["encrypted"] = encryption != null
            };
            switch (action)
            {
                case "pair":
                    var device = phone.Get("device", "Pixel Test");
                    command[CommandProperty.Data] = Seal(new JObject { [CommandProperty.DeviceName] = Utils.ToBase64(device) });
                    break;

                case "scan":
                    var texts = Texts(options);
                    if (texts.Count != 1)
                    {
                        throw new UsageException("scan takes one --text or --text-file");
                    }
                    command[CommandProperty.Data] = Seal(ScannedData(options, texts[0]));
                    break;

                case "batch":
                    var batch = new JArray();
                    foreach (var text in Texts(options))
                    {
                        batch.Add(Seal(ScannedData(options, text)));
                    }
                    command[CommandProperty.Data] = batch;
                    break;

                case "unpair":
                    break;

                case "error":
                    command[CommandProperty.Key] = options.Require("key");
                    command[CommandProperty.Text] = options.Get("text");
                    command[CommandProperty.Code] = options.Get("code", "400");
                    break;

                default:
                    throw new UsageException("unknown action: " + action);
            }

            using (var client = new WebSocket(url.AbsoluteUri))
            {
                string reply = null;
                var received = new ManualResetEvent(false);
                client.Log.Output = (data, file) => { };
                client.SslConfiguration.EnabledSslProtocols = SslProtocols.Tls12;
                client.OnMessage += (s, e) =>
                {
                    reply = e.Data;
                    received.Set();
                };
                client.Connect();
                if (client.ReadyState != WebSocketState.Open)
                {
                    Console.Error.WriteLine($"error: cannot connect to {url}");
                    return 2;
                }
                client.Send(command.ToString(Formatting.None));
                if (!received.WaitOne(AckTimeout))
                {
                    Console.Error.WriteLine("error: no acknowledgement from the service");
                    return 2;
                }
                client.Close();

                var ack = JObject.Parse(reply);
                var ok = (bool?)ack["ok"] ?? false;
                (ok ? Console.Out : Console.Error).WriteLine((ok ? "ok: " : "refused: ") + (string)ack["message"]);
                return ok ? 0 : 1;
            }
        }

        /// <summary>
        /// The texts of --text and --text-file, in that order; files are read exactly, as UTF-8.
        /// </summary>
        private static List<string> Texts(Options options)
        {
            var texts = options.All("text");
            foreach (var file in options.All("text-file"))
            {
                texts.Add(File.ReadAllText(file, Encoding.UTF8));
            }
            if (texts.Count == 0)
            {
                throw new UsageException("--text or --text-file is required");
            }
            return texts;
        }

        /// <summary>
        /// One scan: {type, raw, pictures, pdf?}; the pictures and the PDF are sent as they are.
        /// </summary>
        private static JObject ScannedData(Options options, string text)
        {
            var type = options.Require("type");
            if (type != "qr-code" && type != "kodierzeile")
            {
                throw new UsageException("--type is qr-code or kodierzeile");
            }
            var pictures = new JArray();
            foreach (var picture in options.All("picture"))
            {
                pictures.Add(Utils.ToBase64(File.ReadAllBytes(picture)));
            }
            var data = new JObject
            {
                [CommandProperty.Type] = type,
                [CommandProperty.Raw] = Utils.ToBase64(text),
                [CommandProperty.Pictures] = pictures
            };
            var pdf = options.Get("pdf");
            if (pdf != null)
            {
                data[CommandProperty.Pdf] = Utils.ToBase64(File.ReadAllBytes(pdf));
            }
            return data;
        }
    }
}

// Stand-in for the scanning service (cloud server) and the smartphone scanner app, written for
// this project: neither can be had here, so this console program plays both.
using System;
using System.Collections.Generic;

namespace RenraNex.QrZahlteilScanner.WinUi.Stubs.ScanService
{
    internal static class Program
    {
        private const string Usage = @"ScanService, a stand-in for the scanning service and the smartphone.

  ScanService.exe serve [--port 8443] [--custom name=value ...] [--watch-stdin]
      Serves wss://127.0.0.1:PORT/ (program) and wss://127.0.0.1:PORT/scanner (phone).
      Runs until killed or Ctrl-C; with --watch-stdin also until standard input closes.

  ScanService.exe scanner --url wss://127.0.0.1:8443/ --session ID [--device NAME]
                          [--key HEX --iv HEX] ACTION [action options]
      ACTION is one of:
        pair
        scan  --type qr-code|kodierzeile (--text TEXT | --text-file FILE)
              [--picture FILE ...] [--pdf FILE]
        batch --type qr-code|kodierzeile (--text TEXT | --text-file FILE) ...
              [--picture FILE ...] [--pdf FILE]
        unpair
        error --key KEY [--text TEXT] [--code CODE]
      Options before ACTION belong to the phone, options after it to the action.
      Exit code: 0 acknowledged, 1 refused by the service, 2 usage or connection failure.";

        private static int Main(string[] args)
        {
            try
            {
                if (args.Length > 0 && args[0] == "serve")
                {
                    var serve = Options.Parse(args, 1, out var end);
                    RequireEnd(args, end);
                    return Server.Run(serve);
                }
                if (args.Length > 0 && args[0] == "scanner")
                {
                    var phone = Options.Parse(args, 1, out var next);
                    if (next >= args.Length)
                    {
                        throw new UsageException("scanner: missing action");
                    }
                    var action = Options.Parse(args, next + 1, out var end);
                    RequireEnd(args, end);
                    return Phone.Run(phone, args[next], action);
                }
                throw new UsageException("missing mode: serve or scanner");
            }
            catch (UsageException ex)
            {
                Console.Error.WriteLine("error: " + ex.Message);
                Console.Error.WriteLine(Usage);
                return 2;
            }
        }

        private static void RequireEnd(string[] args, int end)
        {
            if (end < args.Length)
            {
                throw new UsageException("unexpected argument: " + args[end]);
            }
        }
    }

    internal class UsageException : Exception
    {
        public UsageException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// "--name value" pairs (a name may repeat) read up to the first word that is not an option.
    /// "--watch-stdin" is the only flag without a value.
    /// </summary>
    internal class Options
    {
        private readonly List<KeyValuePair<string, string>> _values = new List<KeyValuePair<string, string>>();

        public static Options Parse(string[] args, int start, out int next)
        {
            var options = new Options();
            var i = start;
            while (i < args.Length && args[i].StartsWith("--"))
            {
                var name = args[i].Substring(2);
                if (name == "watch-stdin")
                {
                    options._values.Add(new KeyValuePair<string, string>(name, "true"));
                    i++;
                    continue;
                }
                if (i + 1 >= args.Length)
                {
                    throw new UsageException($"--{name} needs a value");
                }
                options._values.Add(new KeyValuePair<string, string>(name, args[i + 1]));
                i += 2;
            }
            next = i;
            return options;
        }

        public List<string> All(string name)
        {
            return _values.FindAll(v => v.Key == name).ConvertAll(v => v.Value);
        }

        public string Get(string name, string fallback = null)
        {
            var all = All(name);
            return all.Count > 0 ? all[all.Count - 1] : fallback;
        }

        public string Require(string name)
        {
            return Get(name) ?? throw new UsageException($"--{name} is required");
        }
    }
}

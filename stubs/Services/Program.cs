// Stand-in for the servers that can't be had here (see StubServer.cs): runs them on 127.0.0.1.
using System;
using System.IO;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Stubs.Services
{
    public static class Program
    {
        /// <summary>
        /// Stubs.Services PORT [--bravanex PIPE_NAME] [--guest PHONE:FIRST_NAME ...] [--remote-config DEPARTMENT_ID=JSON_FILE ...] [--promocode NUMBER:DISCOUNT_PERCENT ...] [--mts-premium CLIENT_ID ...] [DEPARTMENT_ID:KEY:PIN ...]
        /// </summary>
        public static int Main(string[] args)
        {
            if (args.Length < 1 || !int.TryParse(args[0], out var port))
            {
                Console.Error.WriteLine("usage: Stubs.Services PORT [--bravanex PIPE_NAME] [--guest PHONE:FIRST_NAME ...] [--remote-config DEPARTMENT_ID=JSON_FILE ...] [--promocode NUMBER:DISCOUNT_PERCENT ...] [--mts-premium CLIENT_ID ...] [DEPARTMENT_ID:KEY:PIN ...]");
                return 2;
            }

            using (var server = new StubServer(port, Console.Out))
            {
                for (var i = 1; i < args.Length; i++)
                {
                    if (args[i] == "--bravanex" && i + 1 < args.Length)
                    {
                        server.StartBravanex(args[++i]);
                        continue;
                    }

                    if (args[i] == "--remote-config" && i + 1 < args.Length)
                    {
                        var remote = args[++i].Split(new[] { '=' }, 2);
                        server.RemoteConfig.PluginConfigs[remote[0]] = JObject.Parse(File.ReadAllText(remote[1]));
                        continue;
                    }

                    if (args[i] == "--promocode" && i + 1 < args.Length)
                    {
                        var promocode = args[++i].Split(':');
                        server.PelnoLor.Promocodes.Add(new PelnoLorApi.Promocode { Number = promocode[0], DiscountPercent = decimal.Parse(promocode[1]) });
                        continue;
                    }

                    if (args[i] == "--mts-premium" && i + 1 < args.Length)
                    {
                        server.PelnoLor.PremiumClients.Add(args[++i]);
                        continue;
                    }

                    if (args[i] == "--guest" && i + 1 < args.Length)
                    {
                        var guest = args[++i].Split(':');
                        server.PelnoLor.Users.Add(new PelnoLorApi.User { Id = $"g{i}", Phone = guest[0], FirstName = guest[1] });
                        continue;
                    }

                    var parts = args[i].Split(':');
                    server.PelnoLor.AddDepartment(parts[0], parts[1], parts[2], $"Department {parts[0]}");
                }

                server.Start();
                Console.WriteLine($"Listening on {server.BaseUrl}");
                var stop = new ManualResetEventSlim();
                Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
                stop.Wait();
            }

            return 0;
        }
    }
}

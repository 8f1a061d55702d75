/*
 * Builds a full plugin run in order. First comes the stub server with one department, then the
 * optional Bravanex pipe under a unique name. Next, a fresh temporary folder gets
 * PluginConfig.json and PelnoLorConfig.json pointing every service at the stub, and an environment
 * variable names that folder. Last come the in-memory front with four payment types, and then the
 * plugin. serverSetUp runs before the server starts, pluginSettings before the settings file is
 * written, and frontSetUp before the plugin is made. Dispose stops the plugin before the server,
 * then clears the variable and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Plugin.PelnoLor.App;
using Resto.Front.Api.InMemory;
using Stubs.Services;
using Xunit;

namespace Program.Tests.Plugin
{
    /// <summary>
    /// The plugin started through its entry class in the in-memory iikoFront, with its settings pointing at stubs/Services.
    /// </summary>
    public sealed class PluginStand : IDisposable
    {
        static PluginStand()
        {
            // The plugin's background work blocks pool threads while it waits for retries; enough of them keeps the
            // handlers of a test from queueing behind the retries of the tests before it.
            ThreadPool.SetMinThreads(64, 64);
        }

        /// <summary>
        /// With pelnoLorReachable false, PelnoLor is pointed at a port where nothing listens. With
        /// bravanexPipe false, the pipe name is still written to the settings but no pipe is
        /// opened.
        /// </summary>
        public PluginStand(Action<JObject> pluginSettings = null, bool pelnoLorReachable = true, bool bravanexPipe = true,
            Action<StubServer> serverSetUp = null, Action<PluginStand> frontSetUp = null)
        {
            Server = new StubServer(PelnoLorStand.FreePort());
            Server.PelnoLor.AddDepartment("1", "key", "1234", "Main street");
            serverSetUp?.Invoke(Server);
            Server.Start();
            PipeName = "bravanex-" + Guid.NewGuid().ToString("N");
            if (bravanexPipe)
                Server.StartBravanex(PipeName);

            ConfigFolder = Path.Combine(Path.GetTempPath(), "pelnolor-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(ConfigFolder);
            var settings = new JObject
            {
                ["quickpay_server"] = Server.BaseUrl,
                ["quickpay_authorization_token"] = "merchant",
                ["bravanex_pipe_name"] = PipeName,
                ["atol_connector_server"] = Server.BaseUrl,
                ["remote_config_server"] = Server.BaseUrl,
                ["internet_check_hosts"] = new JArray("127.0.0.1")
            };
            pluginSettings?.Invoke(settings);
            File.WriteAllText(Path.Combine(ConfigFolder, "PluginConfig.json"), settings.ToString());
            File.WriteAllText(Path.Combine(ConfigFolder, "PelnoLorConfig.json"), new JObject
            {
                ["server"] = pelnoLorReachable ? Server.BaseUrl : $"http://127.0.0.1:{PelnoLorStand.FreePort()}/",
                ["store_department_id"] = "1",
                ["store_department_key"] = "key",
                ["pin_code"] = "1234"
            }.ToString());
            // The variable is process-wide, so Dispose sets it back to null.
            Environment.SetEnvironmentVariable(PelnoLorPlugin.ConfigFolderVariable, ConfigFolder);

            Front = new InMemoryFront().Install();
            Cash = Front.AddPaymentType("Cash");
            QuickPay = Front.AddPaymentType("ZallaTix", "YandexQuickPay");
            Front.AddPaymentType("PelnoLor discount", "PelnoLorDiscount");
            Front.AddPaymentType("PelnoLor points", "PelnoLor");
            frontSetUp?.Invoke(this);
            Plugin = new PelnoLorPlugin();
        }

        /// <summary>Settings that the stand-in had before the plugin started.</summary>
        public PluginStand(Action<StubServer> serverSetUp) : this(serverSetUp: serverSetUp, pluginSettings: null)
        {
        }

        public StubServer Server { get; }
        public string PipeName { get; }
        public string ConfigFolder { get; }
        public InMemoryFront Front { get; }
        public PaymentType Cash { get; }
        public PaymentType QuickPay { get; }
        public PelnoLorPlugin Plugin { get; }

        /// <summary>
        /// Searches a list copied with ToList from the front's log lines. A line matches if it
        /// contains the text anywhere.
        /// </summary>
        public bool Logged(string text) => Front.Log.Lines.ToList().Any(line => line.Contains(text));

        /// <summary>Waits for what the plugin does in the background.</summary>
        public static void WaitFor(Func<bool> condition, int seconds = 20)
        {
            // Checks the condition every 50 ms and returns as soon as it holds. Once the time, 20
            // seconds by default, has passed, the assertion fails the test.
            var stopwatch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(stopwatch.Elapsed < TimeSpan.FromSeconds(seconds), "The plugin did not do it in time");
                Thread.Sleep(50);
            }
        }

        public void Dispose()
        {
            // The plugin is disposed before the server it talks to. The folder is deleted along
            // with everything the plugin wrote there.
            Plugin.Dispose();
            Server.Dispose();
            Environment.SetEnvironmentVariable(PelnoLorPlugin.ConfigFolderVariable, null);
            Directory.Delete(ConfigFolder, true);
        }
    }
}

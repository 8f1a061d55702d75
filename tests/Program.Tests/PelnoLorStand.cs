/*
 * Starts the stub server on a free loopback port with one department (id 1, key "key", PIN 1234)
 * and points the PelnoLor clients at it with those same values, so login works unless a test
 * changes Settings. The clients share one LoginClient, one processing service and one in-memory
 * cache, all made per stand, so cached answers last only as long as the stand. Dispose stops the
 * server.
 */
using System;
using System.Net;
using System.Net.Sockets;
using Clients.PelnoLor.Clients;
using LazyCache;
using Plugin.PelnoLor.App.Helpers.Config;
using Serilog;
using Stubs.Services;
using TerminalMonitoring.Sdk.Services;

namespace Program.Tests
{
    /// <summary>stubs/Services started in-process with one department, and the PelnoLor clients pointed at it.</summary>
    public sealed class PelnoLorStand : IDisposable
    {
        public PelnoLorStand()
        {
            Server = new StubServer(FreePort());
            Server.PelnoLor.AddDepartment("1", "key", "1234", "Main street");
            Server.Start();
            Settings = new PelnoLorConfig { Server = Server.BaseUrl, StoreDepartmentId = "1", StoreDepartmentKey = "key", PinCode = "1234" };
            var processing = new RequestItemProcessingService(Log.Logger);
            var cache = new CachingService(new LazyCache.Providers.MemoryCacheProvider(new Microsoft.Extensions.Caching.Memory.MemoryCache(new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions())));
            Login = new LoginClient(() => Settings, Log.Logger, processing, cache);
            Users = new UserClient(Login, Log.Logger, processing, cache);
            Purchases = new PurchaseClient(Login, Log.Logger, processing, cache);
            Promocodes = new PromocodeClient(Login, Log.Logger, processing, cache);
            Departments = new DepartmentClient(Login, Log.Logger, processing, cache);
            Sender = new SenderClient(Login, Log.Logger, processing, cache);
        }

        public StubServer Server { get; }
        public PelnoLorConfig Settings { get; }
        public LoginClient Login { get; }
        public UserClient Users { get; }
        public PurchaseClient Purchases { get; }
        public PromocodeClient Promocodes { get; }
        public DepartmentClient Departments { get; }
        public SenderClient Sender { get; }

        /// <summary>
        /// Binding port 0 lets the system pick a free port. The listener is stopped before
        /// returning so the caller can bind the port, and nothing listens there until something
        /// does.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose() => Server.Dispose();
    }
}

/*
 * Starts the plugin inside iikoFront. It sends Serilog into iikoFront's log, picks the settings
 * folder and fills the static PluginContext that the parts read. It then builds the Ninject kernel
 * and starts each part through Start. Each disposable part goes onto one stack, with the kernel
 * first, so Dispose stops the parts in reverse order and the kernel goes last. PluginContext must
 * be filled before the kernel is built, because PluginModule.Load copies Operations, Credentials
 * and AppCache into its bindings at that moment.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Awesome.Iiko.ViewSession;
using Clients.LocalChanel;
using Clients.PelnoLor.Interfaces;
using LazyCache;
using Ninject;
using Plugin.PelnoLor.App.Handlers;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Services;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using ZallaTix.Sdk.DependencyInjection.Ninject;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Processors;

namespace Plugin.PelnoLor.App
{
    /// <summary>
    /// The plugin as iikoFront creates it: it starts every part of the plugin and stops them all when disposed.
    /// The settings are read from the folder named by the PELNOLOR_PLUGIN_CONFIGS environment variable, else from
    /// iiko's plugin settings folder.
    /// </summary>
    public sealed class PelnoLorPlugin : IDisposable
    {
        /// <summary>
        /// A non-blank value in this environment variable replaces the default settings folder
        /// under the user's application data.
        /// </summary>
        public const string ConfigFolderVariable = "PELNOLOR_PLUGIN_CONFIGS";

        /// <summary>
        /// Holds everything Dispose must stop, popped in reverse order of starting; the worker
        /// setup receives this same stack.
        /// </summary>
        private readonly Stack<IDisposable> _subscriptions = new Stack<IDisposable>();

        public PelnoLorPlugin()
        {
            // Set first so that each later step, a failing Start included, already logs into
            // iikoFront; only Information and above is written.
            Log.Logger = new LoggerConfiguration().MinimumLevel.Information()
                .WriteTo.Sink(new IikoLogSink(Resto.Front.Api.PluginContext.Log)).CreateLogger();

            var configFolder = Environment.GetEnvironmentVariable(ConfigFolderVariable);
            // A blank or whitespace value counts as unset and falls back to the plugin's folder
            // under the CashServer plugin settings in application data.
            if (string.IsNullOrWhiteSpace(configFolder))
                configFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                    "iiko", "CashServer", "PluginConfigs", "Plugin.PelnoLor");

            PluginContext.Operations = Resto.Front.Api.PluginContext.Operations;
            PluginContext.Notifications = Resto.Front.Api.PluginContext.Notifications;
            PluginContext.IikoLogger = Resto.Front.Api.PluginContext.Log;
            PluginContext.Credentials = PluginContext.Operations.GetCredentials();
            // One in-memory cache for the whole plugin; it must exist before the kernel, whose
            // module binds IAppCache to this instance.
            PluginContext.AppCache = new CachingService(new LazyCache.Providers.MemoryCacheProvider(new Microsoft.Extensions.Caching.Memory.MemoryCache(new Microsoft.Extensions.Caching.Memory.MemoryCacheOptions())));
            // Loaded before the kernel so that bindings reading PluginContext.Config when first
            // resolved find it set.
            PluginContext.Config = new PluginConfigLoader(configFolder).Load();
            PluginContext.Kernel = new StandardKernel(new NinjectHttpClientModule(), new PluginModule(configFolder));
            // Pushed before any part, so it is disposed after all of them.
            _subscriptions.Push(PluginContext.Kernel);
            PluginContext.UserClient = PluginContext.Kernel.Get<IUserClient>();
            PluginContext.PriroTiaService = PluginContext.Kernel.Get<IYPayService>();
            PluginContext.UserSessionNotificationService = new UserSessionNotificationService(PluginContext.Notifications);
            PluginContext.ViewSession = new ViewSession();
            PluginContext.RemoteConfigService = PluginContext.Kernel.Get<RemoteConfigService>();

            // The client is stored in the context only after its constructor returns; if it
            // throws, BravanexClientService stays null and the other parts still start.
            Start("Bravanex", () =>
            {
                var bravanex = new BravanexClientService(new PipeClient(PluginContext.Config.BravanexPipeName), PluginContext.Operations);
                PluginContext.BravanexClientService = bravanex;
                return bravanex;
            });
            Start(nameof(OrderEventsHandler), () => new OrderEventsHandler());
            Start(nameof(PaymentErrorEventHandler), () => new PaymentErrorEventHandler());
            Start(nameof(UserSessionHandler), () => new UserSessionHandler());
            Start(nameof(DeliveryOrderHandler), () => new DeliveryOrderHandler());
            Start(nameof(NavigatingScreenEventsHandler), () => new NavigatingScreenEventsHandler());
            Start(nameof(IikoBarcodeScannedHandler), () => new IikoBarcodeScannedHandler());
            Start(nameof(PluginButtonsEventsHandler), () => new PluginButtonsEventsHandler());
            Start(nameof(UsingUIEventHandler), () => new UsingUIEventHandler());
            // Returns null, so nothing is pushed here; Initialize receives the stack itself.
            Start(nameof(Workers), () =>
            {
                Workers.Workers.Initialize(_subscriptions);
                return null;
            });
            // Whatever Register returns is what Dispose later disposes.
            Start(nameof(PriroTiaPaymentProcessor), () => PluginContext.Kernel.Get<PriroTiaPaymentProcessor>().Register());

            Log.Information("PelnoLor plugin started");
        }

        /// <summary>Starts one part; a part that can't start is logged and the others start.</summary>
        private void Start(string name, Func<IDisposable> start)
        {
            // Catches any exception from a constructor or factory, so one broken part does not
            // stop the plugin; a null result is not tracked.
            try
            {
                var part = start();
                if (part != null)
                    _subscriptions.Push(part);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "{Part} could not start: {ErrorMessage}", name, ex.Message);
            }
        }

        public void Dispose()
        {
            // Each part is stopped even if an earlier one throws; the failure is logged and the
            // loop goes on until the stack is empty.
            while (_subscriptions.Count > 0)
            {
                try
                {
                    _subscriptions.Pop().Dispose();
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "A part of the plugin could not stop: {ErrorMessage}", ex.Message);
                }
            }

            Log.Information("PelnoLor plugin stopped");
            // Comes after the stop message so that message is written before the logger closes.
            Log.CloseAndFlush();
        }

        /// <summary>Writes the plugin's log to the log of iikoFront.</summary>
        private sealed class IikoLogSink : ILogEventSink
        {
            private readonly Resto.Front.Api.ILog _log;

            public IikoLogSink(Resto.Front.Api.ILog log)
            {
                _log = log;
            }

            public void Emit(LogEvent logEvent)
            {
                // The line holds the level and the rendered text, for example "[Warning] ..."; an
                // exception adds only its type name and message, never the stack trace.
                var line = $"[{logEvent.Level}] {logEvent.RenderMessage()}";
                if (logEvent.Exception != null)
                    line += $" {logEvent.Exception.GetType().Name}: {logEvent.Exception.Message}";
                // Error and Fatal go to iikoFront's error log, lower levels to its info log; with
                // a null iikoFront log nothing is written.
                if (logEvent.Level >= LogEventLevel.Error)
                    _log?.Error(line);
                else
                    _log?.Info(line);
            }
        }
    }
}

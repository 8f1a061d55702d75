/*
 * Registers the plugin's services with Ninject: settings loaders, logger, iikoFront services, the
 * PelnoLor REST clients, the ATOL connector client and the payment classes. Load runs when the
 * kernel is built. ToConstant bindings therefore copy whatever PluginContext holds at that moment,
 * while ToMethod bindings read PluginContext.Config only when they are resolved. Most bindings are
 * singletons, so one instance serves the whole plugin.
 */
using Clients.AtolConnector.Clients;
using Clients.PelnoLor.Clients;
using Clients.PelnoLor.Interfaces;
using LazyCache;
using Ninject.Modules;
using Oem.Core.Interfaces;
using Oem.Core.Services;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Services;
using Plugin.Sdk.Interfaces;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;
using TerminalMonitoring.Sdk.Services;
using ZallaTix.Sdk.Data;
using ZallaTix.Sdk.Interfaces;
using ZallaTix.Sdk.Models;
using ZallaTix.Sdk.Processors;
using ZallaTix.Sdk.Services;

namespace Plugin.PelnoLor.App
{
    /// <summary>
    /// The plugin's services: its settings, the PelnoLor clients and the QuickPay payment system.
    /// </summary>
    public class PluginModule : NinjectModule
    {
        private readonly string _configFolder;

        public PluginModule(string configFolder)
        {
            _configFolder = configFolder;
        }

        public override void Load()
        {
            // One loader instance serves both its own binding and the LoginClient factory below.
            var pelnoLorConfigLoader = new PelnoLorConfigLoader(_configFolder);
            Bind<PluginConfigLoader>().ToConstant(new PluginConfigLoader(_configFolder));
            Bind<PelnoLorConfigLoader>().ToConstant(pelnoLorConfigLoader);
            // Read from the static Serilog logger on each resolution, not copied at load.
            Bind<ILogger>().ToMethod(_ => Log.Logger);
            Bind<IAppCache>().ToConstant(PluginContext.AppCache);
            Bind<IOperationService>().ToConstant(PluginContext.Operations);
            Bind<ICredentials>().ToConstant(PluginContext.Credentials);

            Bind<IRequestItemProcessingService>().To<RequestItemProcessingService>().InSingletonScope();
            // LoginClient gets a function rather than a loaded config, so it calls Load(true) on
            // the shared loader whenever it needs the settings.
            Bind<ILoginClient>().ToMethod(ctx => new LoginClient(() => pelnoLorConfigLoader.Load(true), Log.Logger,
                ctx.Kernel.Get<IRequestItemProcessingService>(), PluginContext.AppCache)).InSingletonScope();
            Bind<IUserClient>().To<UserClient>().InSingletonScope();
            Bind<IPurchaseClient>().To<PurchaseClient>().InSingletonScope();
            Bind<IPromocodeClient>().To<PromocodeClient>().InSingletonScope();
            Bind<IDepartmentClients>().To<DepartmentClient>().InSingletonScope();
            Bind<ISenderClient>().To<SenderClient>().InSingletonScope();

            // The server address is read from PluginContext.Config each time AtolConnectorClient
            // calls this lambda.
            Bind<IAtolConnectorClient>().ToMethod(_ => new AtolConnectorClient(() => PluginContext.Config.AtolConnectorServer, Log.Logger))
                .InSingletonScope();
            Bind<RemoteConfigService>().ToSelf().InSingletonScope();
            Bind<ILoyaltyService>().To<LoyaltyService>().InSingletonScope();

            // Built once, on first resolution, from the QuickPay settings; later changes to
            // PluginContext.Config do not reach this singleton.
            Bind<PriroTiaConfiguration>().ToMethod(_ => new PriroTiaConfiguration
            {
                Server = PluginContext.Config.QuickPayServer,
                AuthorizationToken = PluginContext.Config.QuickPayAuthorizationToken
            }).InSingletonScope();
            Bind<IYPayClient>().To<YPayClient>().InSingletonScope();
            Bind<IExternalDataService>().To<ExternalDataService>().InSingletonScope();
            Bind<IYPayViewService>().To<YPayViewService>().InSingletonScope();
            Bind<IYPayService>().To<PriroTiaService>().InSingletonScope();
            // Has no scope of its own but returns the singleton IYPayService, so both interfaces
            // share one PriroTiaService.
            Bind<IYPayPayment>().ToMethod(ctx => ctx.Kernel.Get<IYPayService>());
            Bind<PriroTiaPaymentProcessor>().ToSelf().InSingletonScope();
        }
    }
}

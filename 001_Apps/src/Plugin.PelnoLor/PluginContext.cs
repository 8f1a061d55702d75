/*
 * Holds the services and settings that the plugin's parts share, as static properties. Only this
 * assembly can set them, and PelnoLorPlugin's constructor does so at start, so each property is
 * null before then.
 */
using Awesome.Iiko.ViewSession;
using Clients.PelnoLor.Interfaces;
using LazyCache;
using Ninject;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Interfaces;
using Plugin.PelnoLor.App.Services;
using Resto.Front.Api;
using Resto.Front.Api.Data.Security;
using ZallaTix.Sdk.Interfaces;

namespace Plugin.PelnoLor.App
{
    /// <summary>
    /// What the plugin's parts share, filled by <see cref="PelnoLorPlugin"/> from iikoFront and the settings.
    /// </summary>
    public static class PluginContext
    {
        public static IOperationService Operations { get; internal set; }
        public static INotificationService Notifications { get; internal set; }
        public static ILog IikoLogger { get; internal set; }
        public static ICredentials Credentials { get; internal set; }
        public static IKernel Kernel { get; internal set; }
        public static PluginConfig Config { get; internal set; }
        /// <summary>
        /// The same cache instance that PluginModule binds to IAppCache.
        /// </summary>
        public static IAppCache AppCache { get; internal set; }
        public static IUserClient UserClient { get; internal set; }
        public static IYPayService PriroTiaService { get; internal set; }
        /// <summary>
        /// Stays null if the Bravanex part failed to start, so a reader may find it null.
        /// </summary>
        public static IBravanexClientService BravanexClientService { get; internal set; }
        public static UserSessionNotificationService UserSessionNotificationService { get; internal set; }
        public static RemoteConfigService RemoteConfigService { get; internal set; }
        public static ViewSession ViewSession { get; internal set; }
    }
}

/*
 * Registers the generic HTTP client stack in a Ninject kernel: client options, JSON options, a
 * serializer, a Ninject-generated client factory, a delegate-style factory built on that factory,
 * and the logging message handler. The two option properties are read by the bindings, so set them
 * on the module before the kernel loads it.
 */
using Clients.General.HttpClient;
using Clients.General.HttpClient.Interfaces;
using Clients.General.HttpClient.Models.Configurations;
using Ninject;
using Ninject.Extensions.Factory;
using Ninject.Modules;
using ZallaTix.Sdk.DelegatingHandlers;

namespace ZallaTix.Sdk.DependencyInjection.Ninject
{
    /// <summary>
    /// Подключение HttpClient в Ninject
    /// </summary>
    public class NinjectHttpClientModule : NinjectModule
    {
        /// <summary>
        /// Options свойства способы сконфигурировать HttpClient один раз/
        /// </summary>
        public HttpClientOptions HttpClientOptions { get; set; }
        
        public JsonConvertOptions JsonConvertOptions { get; set; }

        public override void Load()
        {
            // HttpClientOptions is bound only when it was set; otherwise this module binds no
            // HttpClientOptions.
            if (HttpClientOptions != null)
            {
                Bind<HttpClientOptions>().ToConstant(HttpClientOptions);
            }
            
            // The lambda reads the property at first resolution, not during Load, and singleton
            // scope keeps that first result; the default writes JSON without indentation and omits
            // null values.
            Bind<JsonConvertOptions>().ToMethod(_ => JsonConvertOptions ?? new JsonConvertOptions
            {
                Formatting = Newtonsoft.Json.Formatting.None,
                NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore
            }).InSingletonScope();
            Bind<IGenericHttpClientFactory>().ToFactory();
            Bind<IGenericHttpClient>().To<GenericHttpClient>().InTransientScope();
            Bind<ISerializeService>().To<SerializeService>().InTransientScope();

            // Wraps the generated factory in the IGenericHttpClient.Factory delegate, so code that
            // takes the delegate gets clients from the same factory; the binding is transient, so
            // each resolution resolves the factory again.
            Bind<IGenericHttpClient.Factory>().ToMethod(ctx =>
            {
                var factory = ctx.Kernel.Get<IGenericHttpClientFactory>();
                return new IGenericHttpClient.Factory(options =>
                {
                    return factory.Create(options);
                });
            });
            
            Bind<LoggerMessageHandler>().ToSelf().InTransientScope();
        }
    }
}

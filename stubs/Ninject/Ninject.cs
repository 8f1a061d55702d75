// Stand-in for Ninject and Ninject.Extensions.Factory (not served here): a small kernel with the binding calls that the
// program makes, constructor injection, singleton and transient scopes, and ToFactory for factory interfaces.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Ninject.Activation;
using Ninject.Modules;

namespace Ninject
{
    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message)
        {
        }
    }

    public interface IKernel : IDisposable
    {
        T Get<T>();
        object Get(Type service, IReadOnlyDictionary<string, object> arguments = null);
        void Load(params INinjectModule[] modules);
    }

    public class StandardKernel : IKernel
    {
        private readonly Dictionary<Type, Binding> _bindings = new Dictionary<Type, Binding>();
        private readonly List<IDisposable> _disposables = new List<IDisposable>();

        public StandardKernel(params INinjectModule[] modules)
        {
            Load(modules);
        }

        public void Load(params INinjectModule[] modules)
        {
            // Each module given is loaded here, even one of a type already loaded, whereas
            // Ninject's kernel throws when a second module with the same name is loaded.
            foreach (var module in modules)
            {
                module.Kernel = this;
                module.Load();
            }
        }

        internal void Add(Binding binding)
        {
            // A second Bind for the same service replaces the first in this stub; Ninject keeps
            // both, and a Get that then matches two bindings throws an ActivationException.
            lock (_bindings) _bindings[binding.Service] = binding;
        }

        public T Get<T>() => (T)Get(typeof(T));

        public object Get(Type service, IReadOnlyDictionary<string, object> arguments = null)
        {
            Binding binding;
            lock (_bindings) _bindings.TryGetValue(service, out binding);
            if (binding == null)
            {
                if (service.IsAbstract || service.IsInterface || service.IsPrimitive || service == typeof(string))
                    throw new ActivationException($"No binding for {service.FullName}");
                return Construct(service, arguments);
            }

            lock (binding)
            {
                if (binding.Singleton && binding.HasInstance)
                    return binding.Instance;
                var instance = binding.Provider(new Context(this, arguments));
                if (binding.Singleton)
                {
                    binding.Instance = instance;
                    binding.HasInstance = true;
                    if (instance is IDisposable disposable)
                        lock (_disposables) _disposables.Add(disposable);
                }

                return instance;
            }
        }

        private bool CanResolve(ParameterInfo parameter, IReadOnlyDictionary<string, object> arguments)
        {
            if (arguments != null && (arguments.ContainsKey(parameter.Name) || arguments.Values.Any(parameter.ParameterType.IsInstanceOfType)))
                return true;
            lock (_bindings)
                if (_bindings.ContainsKey(parameter.ParameterType))
                    return true;
            var type = parameter.ParameterType;
            return parameter.HasDefaultValue || (!type.IsAbstract && !type.IsInterface && !type.IsPrimitive && type != typeof(string));
        }

        private object Resolve(ParameterInfo parameter, IReadOnlyDictionary<string, object> arguments)
        {
            if (arguments != null && arguments.TryGetValue(parameter.Name, out var named))
                return named;
            var typed = arguments?.Values.FirstOrDefault(parameter.ParameterType.IsInstanceOfType);
            if (typed != null)
                return typed;
            bool bound;
            lock (_bindings) bound = _bindings.ContainsKey(parameter.ParameterType);
            return !bound && parameter.HasDefaultValue ? parameter.DefaultValue : Get(parameter.ParameterType);
        }

        /// <summary>Creates <paramref name="type"/> through its public constructor with the most parameters that can be had.</summary>
        internal object Construct(Type type, IReadOnlyDictionary<string, object> arguments)
        {
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault(c => c.GetParameters().All(p => CanResolve(p, arguments)))
                ?? throw new ActivationException($"No constructor of {type.FullName} can be satisfied");
            return constructor.Invoke(constructor.GetParameters().Select(p => Resolve(p, arguments)).ToArray());
        }

        public void Dispose()
        {
            List<IDisposable> disposables;
            lock (_disposables)
            {
                disposables = _disposables.AsEnumerable().Reverse().ToList();
                _disposables.Clear();
            }

            foreach (var disposable in disposables)
                disposable.Dispose();
        }
    }

    internal class Binding
    {
        public Type Service;
        public Func<IContext, object> Provider;
        public bool Singleton;
        public bool HasInstance;
        public object Instance;
    }

    public class BindingBuilder<T>
    {
        internal readonly Binding Binding;

        internal BindingBuilder(Binding binding)
        {
            Binding = binding;
            Binding.Provider = context => ((StandardKernel)context.Kernel).Construct(typeof(T), context.Arguments);
        }

        public BindingBuilder<T> To<TImplementation>() where TImplementation : T
        {
            Binding.Provider = context => ((StandardKernel)context.Kernel).Construct(typeof(TImplementation), context.Arguments);
            return this;
        }

        public BindingBuilder<T> ToSelf() => this;

        public BindingBuilder<T> ToConstant(T value)
        {
            Binding.Provider = _ => value;
            return this;
        }

        public BindingBuilder<T> ToMethod(Func<IContext, T> method)
        {
            Binding.Provider = context => method(context);
            return this;
        }

        public BindingBuilder<T> InSingletonScope()
        {
            Binding.Singleton = true;
            return this;
        }

        public BindingBuilder<T> InTransientScope()
        {
            Binding.Singleton = false;
            return this;
        }
    }
}

namespace Ninject.Activation
{
    public interface IContext
    {
        IKernel Kernel { get; }
        IReadOnlyDictionary<string, object> Arguments { get; }
    }

    internal class Context : IContext
    {
        public Context(IKernel kernel, IReadOnlyDictionary<string, object> arguments)
        {
            Kernel = kernel;
            Arguments = arguments;
        }

        public IKernel Kernel { get; }
        public IReadOnlyDictionary<string, object> Arguments { get; }
    }
}

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        IKernel Kernel { get; set; }
        void Load();
    }

    public abstract class NinjectModule : INinjectModule
    {
        public IKernel Kernel { get; set; }

        public abstract void Load();

        public BindingBuilder<T> Bind<T>()
        {
            var binding = new Binding { Service = typeof(T) };
            var builder = new BindingBuilder<T>(binding);
            ((StandardKernel)Kernel).Add(binding);
            return builder;
        }
    }
}

namespace Ninject.Extensions.Factory
{
    public static class FactoryExtensions
    {
        /// <summary>
        /// Binds a factory interface: each of its methods gets from the kernel the type that it returns, its arguments
        /// given to that type's constructor by name.
        /// </summary>
        public static BindingBuilder<T> ToFactory<T>(this BindingBuilder<T> builder) where T : class
        {
            builder.Binding.Provider = context => new FactoryProxy(typeof(T), context.Kernel).GetTransparentProxy();
            return builder;
        }

        private class FactoryProxy : RealProxy
        {
            private readonly IKernel _kernel;

            public FactoryProxy(Type factoryType, IKernel kernel) : base(factoryType)
            {
                _kernel = kernel;
            }

            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                var method = (MethodInfo)call.MethodBase;
                var arguments = method.GetParameters().Select((p, i) => (p.Name, Value: call.Args[i]))
                    .Where(a => a.Value != null)
                    .ToDictionary(a => a.Name, a => a.Value);
                // The factory method's name is ignored in this stub, whereas Ninject's factory
                // extension reads a method named Get followed by a name as a request for the
                // binding of that name.
                var result = _kernel.Get(method.ReturnType, arguments);
                return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
            }
        }
    }
}

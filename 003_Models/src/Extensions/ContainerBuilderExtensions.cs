/*
 * Registers an assembly's view models with Autofac and pairs each concrete exported XViewModel
 * with an exported XView type. Each view found this way is registered as ReactiveUI's
 * IViewFor<XViewModel>, so ReactiveUI can locate a view for a given view model.
 */
using System;
using System.Linq;
using System.Reflection;
using Autofac;
using ReactiveUI;

namespace ZallaTix.Sdk.Extensions
{
    public static class ContainerBuilderExtensions
    {
        public static void RegisterAssemblyScreens(
            this ContainerBuilder builder,
            Assembly assembly)
        {
            builder
                .RegisterAssemblyTypes(assembly)
                .Where(type => type.Name.EndsWith("ViewModel"));

            var vMs = assembly.GetExportedTypes().Where(type =>
                    type.Name.EndsWith("ViewModel") && !type.IsAbstract && !type.IsInterface);
            var vs = assembly.GetExportedTypes().Where(type =>
                type.Name.EndsWith("View") && !type.IsAbstract && !type.IsInterface);
            // Pairs types by name: OrderViewModel becomes OrderView and is matched to a type named
            // OrderView. Replace changes every occurrence, so a view model with no view of the
            // derived name is silently left without one.
            var viewsByVms = vMs.Join(vs, vm => vm.Name.Replace("ViewModel", "View"), v => v.Name,
                (vm, v) => new { ViewModelType = vm, ViewType = v });
            foreach (var binding in viewsByVms)
            {
                var viewInterface = typeof(IViewFor<>).MakeGenericType(binding.ViewModelType);
                // As(...) registers the view only under the interface, so it cannot be resolved by
                // its own type.
                builder.RegisterType(binding.ViewType).As(viewInterface);
            }
        }
    }
}

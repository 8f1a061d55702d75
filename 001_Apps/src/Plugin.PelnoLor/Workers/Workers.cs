/*
 * Creates the plugin's four background workers and pushes them as one CompositeDisposable onto the
 * given stack, so disposing that entry disposes every worker.
 */
using Clients.AtolConnector.Clients;
using Ninject;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Awesome.Worker;
using Plugin.PelnoLor.App.Workers;

namespace Plugin.PelnoLor.App.Workers
{
    public static class Workers
    {
        public static void Initialize(Stack<IDisposable> subscriptions)
        {
            // InternetConnectionCheckWorker, RemoteConfigWorker and FiscalizationWorker each call
            // Start in their constructors, so they begin running as soon as they are created here.
            subscriptions.Push(new CompositeDisposable
            {
                new InternetConnectionCheckWorker(),
                new RemoteConfigWorker(),
                new CheckDepartmentAttributeWorker(),
                new FiscalizationWorker(PluginContext.Operations, PluginContext.Kernel.Get<IAtolConnectorClient>())
            });
        }
    }
}

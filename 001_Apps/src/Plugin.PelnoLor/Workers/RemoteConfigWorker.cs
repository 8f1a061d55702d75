/*
 * Every 10 minutes, asks the remote config service to fetch and save remote configuration. Any
 * exception is logged instead of leaving Elapsed.
 */
using System;
using Awesome.Worker.Base;
using Serilog;

namespace Plugin.PelnoLor.App.Workers
{
    public class RemoteConfigWorker : BaseWorker
    {
        public RemoteConfigWorker() : base("RemoteConfigWorker", TimeSpan.FromMinutes(10), Log.Logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                PluginContext.RemoteConfigService.GetAndSaveRemoteConfigs();
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }
    }
}

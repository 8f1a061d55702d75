/*
 * Every 10 minutes, pings the configured check hosts. While none answers, the tick time is
 * recorded. Once any host answers again, each recorded time is logged as a warning and the list is
 * cleared, so outages are reported only after connectivity returns.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using Awesome.Worker.Base;
using Serilog;

namespace Plugin.PelnoLor.App.Workers
{
    public class InternetConnectionCheckWorker : BaseWorker
    {
        private readonly List<DateTime> _timeOfLostPings;

        public InternetConnectionCheckWorker() : base("InternetConnectionCheckWorker", TimeSpan.FromMinutes(10), Log.Logger)
        {
            _timeOfLostPings = new List<DateTime>();
            Start();
        }

        public override void Elapsed()
        {
            try
            {
                if (IsInternetAvailable())
                {
                    // пишем логи о потере пакетов
                    // если пинг потерялся, то интенет не отключился
                    _timeOfLostPings.ForEach(item => Log.Warning("The Internet was not available at the time of the check: {TimeOfLostPing}", item));
                    _timeOfLostPings.Clear();
                }
                else
                {
                    // Times keep accumulating for as long as every check fails.
                    _timeOfLostPings.Add(DateTime.Now);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
        }

        internal bool IsInternetAvailable()
        {
            // Any stops at the first success, so hosts after a reachable one are not pinged.
            return PluginContext.Config.InternetCheckHosts
                .Select(IsHostAvailable)
                .Any(item => item == true);
        }

        internal bool IsHostAvailable(string hostName)
        {
            try
            {
                using (var pingSender = new Ping())
                {
                    var reply = pingSender.Send(hostName);
                    return reply.Status == IPStatus.Success;
                }
            }
            catch (PingException)
            {
                // Only PingException counts as unreachable. Other exceptions reach the catch in
                // Elapsed, which logs them and records no time for that tick.
                return false;
            }
        }
    }
}

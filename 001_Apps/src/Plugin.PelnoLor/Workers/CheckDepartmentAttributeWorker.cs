/*
 * Once an hour, compares the purchase attribute aliases that PelnoLor reports with the JSON names
 * of PurchaseAttributes and asks PelnoLor to create each missing one. The names are found once by
 * reflection: the properties without JsonIgnore that carry a non-empty JsonProperty name. A failed
 * or empty read skips the round. A failed creation is only logged, so it is tried again an hour
 * later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Awesome.Worker.Base;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Models;
using Newtonsoft.Json;
using Ninject;
using Serilog;

namespace Plugin.PelnoLor.App.Workers
{
    /// <summary>
    /// Makes sure that every attribute that the plugin sends with a purchase exists in PelnoLor, creating those missing.
    /// </summary>
    public class CheckDepartmentAttributeWorker : BaseWorker
    {
        /// <summary>The names under which the attributes of a purchase are sent.</summary>
        public static IReadOnlyList<string> PurchaseAttributeNames { get; } = typeof(PurchaseAttributes).GetProperties()
            .Where(property => property.GetCustomAttribute<JsonIgnoreAttribute>() == null)
            .Select(property => property.GetCustomAttribute<JsonPropertyAttribute>()?.PropertyName)
            .Where(name => !string.IsNullOrEmpty(name))
            .ToList();

        /// <summary>
        /// The constructor starts the timer, so creating the worker is enough to run it every hour.
        /// </summary>
        public CheckDepartmentAttributeWorker() : base("CheckDepartmentAttributeWorker", TimeSpan.FromHours(1), Log.Logger)
        {
            Start();
        }

        public override void Elapsed()
        {
            var purchaseClient = PluginContext.Kernel.Get<IPurchaseClient>();
            var response = purchaseClient.GetPurchaseAttribute();
            if (!response.IsSuccessful || response.Data?.Attributes == null)
            {
                Logger.Warning("Purchase attributes of the department were not received: {ErrorMessage}", response.Data?.Message ?? response.ErrorMessage);
                return;
            }

            // Matching is exact and case-sensitive: an alias that differs only in case counts as
            // missing.
            var existing = new HashSet<string>(response.Data.Attributes.Select(attribute => attribute.Alias));
            foreach (var name in PurchaseAttributeNames.Where(name => !existing.Contains(name)))
            {
                var created = purchaseClient.CreatePurchaseAttribute(name);
                // Counts as created only if the response echoes the same alias.
                if (created.IsSuccessful && created.Data?.Alias == name)
                    Logger.Information("Purchase attribute {Name} created", name);
                else
                    Logger.Warning("Purchase attribute {Name} was not created: {ErrorMessage}", name, created.Data?.Message ?? created.ErrorMessage);
            }
        }
    }
}

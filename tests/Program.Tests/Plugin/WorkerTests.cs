/*
 * Runs the plugin's background workers against a PluginStand and checks their effects on the stub
 * servers, the order data and the config folder. Fiscalization builds a worker from PluginContext,
 * so a test can call Elapsed by hand after the stand's own runs. ClosedOrder adds and closes the
 * common 340 order. The tests cover QuickPay fiscalization, the storno refund queue file, creation
 * of department purchase attributes, saving of remote config and the internet check log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Clients.AtolConnector.Clients;
using Newtonsoft.Json.Linq;
using Ninject;
using Plugin.PelnoLor.App;
using Plugin.PelnoLor.App.Helpers.Config;
using Plugin.PelnoLor.App.Workers;
using Resto.Front.Api.InMemory;
using Xunit;

namespace Program.Tests.Plugin
{
    [Collection(HostCollection.Name)]
    public class WorkerTests
    {
        /// <summary>
        /// It takes its operations and AtolConnector client from the running plugin's context, so
        /// it must be built while a stand is up.
        /// </summary>
        private static FiscalizationWorker Fiscalization() =>
            new FiscalizationWorker(PluginContext.Operations, PluginContext.Kernel.Get<IAtolConnectorClient>());

        private static Order ClosedOrder(PluginStand stand, PaymentType paymentType)
        {
            // Total is 150 × 2 + 40 × 1 = 340.
            var order = stand.Front.AddOrder(("Soup", 150, 2), ("Tea", 40, 1));
            stand.Front.CloseOrder(order, paymentType);
            return order;
        }

        [Fact]
        public void Fiscalization_QuickPayOrdersAreFiscalizedOnce()
        {
            Order paid = null, plain = null, cash = null, known = null;
            // fiscalize_zallatix_payments is switched on, and the frontSetUp callback closes four
            // orders: three paid with QuickPay and one with cash.
            using var stand = new PluginStand(settings => settings["fiscalize_zallatix_payments"] = true, frontSetUp: before =>
            {
                paid = before.Front.AddOrder(("Soup", 150, 2), ("Tea", 40, 1));
                // A 34 PelnoLor discount before closing with QuickPay leaves 340 − 34 = 306 to
                // fiscalize.
                paid.PaymentItems.Add(new PaymentItem { Sum = 34, Type = before.Front.PaymentTypes.Single(t => t.PaymentSystemKey == "PelnoLorDiscount") });
                before.Front.CloseOrder(paid, before.QuickPay);
                plain = ClosedOrder(before, before.QuickPay);
                cash = ClosedOrder(before, before.Cash);
                known = ClosedOrder(before, before.QuickPay);
                // The known order already has a fiscalization on the AtolConnector server.
                before.Server.AtolConnector.Fiscalizations[$"ORDER-{known.Id}"] = new JObject();
            });

            // Waits until every QuickPay order is marked; the cash order is not in the list.
            PluginStand.WaitFor(() => new[] { paid, plain, known }.All(order => order.ExternalData.ContainsKey("Fiscalized?")));
            using (var worker = Fiscalization())
                worker.Elapsed();

            var receipt = stand.Server.AtolConnector.Fiscalizations[$"ORDER-{paid.Id}"];
            // The receipt carries 306, the order's number and store department id "1".
            Assert.Equal((306m, paid.Number.ToString(), "1"), ((decimal)receipt["amount"], (string)receipt["order"]["number"], (string)receipt["store_department_id"]));
            // The VAT is included in the sum: 306 × 20 / 120 = 51.
            Assert.Equal((20, 306m, 51m), ((int)receipt["vat_groups"][0]["vat_percent"], (decimal)receipt["vat_groups"][0]["amount"], (decimal)receipt["vat_groups"][0]["vat_sum"]));
            Assert.Equal(340m, (decimal)stand.Server.AtolConnector.Fiscalizations[$"ORDER-{plain.Id}"]["amount"]);
            Assert.False(stand.Server.AtolConnector.Fiscalizations.ContainsKey($"ORDER-{cash.Id}"));
            // Three QuickPay orders give three advance requests, so the hand-run Elapsed sends
            // none of them again.
            Assert.Equal(3, stand.Server.Requests.Count(r => r.Path == "api/v1/fiscalization/advance"));
            // The order whose fiscalization already existed is marked fiscalized as well.
            Assert.Equal("true", known.ExternalData["Fiscalized?"]);
        }

        [Fact]
        public void Fiscalization_StornoRefundLeavesTheQueueOnlyWhenAccepted()
        {
            using var stand = new PluginStand(settings => settings["fiscalize_zallatix_payments"] = true);
            var order = ClosedOrder(stand, stand.QuickPay);
            // Storno of a QuickPay order sends an advance refund and writes the order id to
            // FiscalizationRefundQueue.json.
            stand.Front.StornoOrder(order);
            using var worker = Fiscalization();

            PluginStand.WaitFor(() => stand.Server.Requests.Any(r => r.Path.EndsWith("advance/refund")));
            // No fiscalization exists on the server yet, and the id is still in the queue file.
            Assert.Contains(order.Id.ToString(), File.ReadAllText(Path.Combine(stand.ConfigFolder, "FiscalizationRefundQueue.json")));

            stand.Server.AtolConnector.Fiscalizations[$"ORDER-{order.Id}"] = new JObject();
            // Once the fiscalization exists, the hand-run Elapsed refunds it and rewrites the
            // queue file as an empty array.
            worker.Elapsed();
            Assert.Contains($"ORDER-{order.Id}", stand.Server.AtolConnector.Refunds);
            Assert.Equal("[]", File.ReadAllText(Path.Combine(stand.ConfigFolder, "FiscalizationRefundQueue.json")));
        }

        [Fact]
        public void DepartmentAttributes_MissingOnesAreCreated()
        {
            // payment_type already exists on the server with id 500.
            using var stand = new PluginStand(server => server.PelnoLor.PurchaseAttributes["payment_type"] = 500);

            // Waits until every name in PurchaseAttributeNames exists on the server.
            PluginStand.WaitFor(() => CheckDepartmentAttributeWorker.PurchaseAttributeNames.All(stand.Server.PelnoLor.PurchaseAttributes.ContainsKey));

            // Existing attributes keep their ids, delivery_type is added exactly once, and
            // cashier_id is not created.
            Assert.Equal(500, stand.Server.PelnoLor.PurchaseAttributes["payment_type"]);
            Assert.Contains("Ready_to_YA.PAY", stand.Server.PelnoLor.PurchaseAttributes.Keys);
            Assert.DoesNotContain("cashier_id", stand.Server.PelnoLor.PurchaseAttributes.Keys);
            Assert.Single(stand.Server.Requests, r => r.Path.EndsWith("purchase-attributes/add") && r.Query["alias"] == "delivery_type");
        }

        [Fact]
        public void RemoteConfig_SavedSettingsAreWhatTheLoaderReads()
        {
            // The remote config stored under "1" turns MTS Premium on.
            using var stand = new PluginStand(server => server.RemoteConfig.PluginConfigs["1"] = new JObject { ["enabled_mts_premium"] = true });

            // Polls the loader until the remote setting has been saved where the loader reads it.
            PluginStand.WaitFor(() => PluginContext.Kernel.Get<PluginConfigLoader>().Load().EnabledMtsPremium);

            // The locally set quickpay_server is kept alongside the remote flag, and
            // PluginContext.Config has the flag as well.
            Assert.Equal(stand.Server.BaseUrl, PluginContext.Kernel.Get<PluginConfigLoader>().Load().QuickPayServer);
            Assert.True(PluginContext.Config.EnabledMtsPremium);
        }

        [Fact]
        public void InternetCheck_LostPingsAreLoggedWhenTheHostAnswersAgain()
        {
            using var stand = new PluginStand();
            // With an empty host list, Elapsed pings nothing and logs no outage.
            PluginContext.Config.InternetCheckHosts = new List<string>();

            using var worker = new InternetConnectionCheckWorker();
            worker.Elapsed();
            Assert.False(stand.Logged("The Internet was not available"));

            PluginContext.Config.InternetCheckHosts = new List<string> { "127.0.0.1" };
            worker.Elapsed();
            Assert.True(stand.Logged("The Internet was not available at the time of the check"));
        }
    }
}

/*
 * Runs the whole plugin inside the in-memory iikoFront through PluginStand and checks its order,
 * storno, payment, shift, delivery and Bravanex jobs from outside. The checks cover the purchases,
 * tags and requests that reached the stub server, the messages on the Bravanex pipe, the front's
 * log, and the data the plugin put on orders. Much of this work happens in the background, so
 * those assertions poll with PluginStand.WaitFor. Each test builds its own stand.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Models;
using Program.Tests.QuickPay;
using Resto.Front.Api.InMemory;
using Stubs.Services;
using Xunit;
using ZallaTix.Sdk.Events;
using ZallaTix.Sdk.Processors;

namespace Program.Tests.Plugin
{
    [Collection(HostCollection.Name)]
    public class OrderJobsTests
    {
        /// <summary>
        /// Seeds the guest in the stub and attaches matching check-in data, so the order counts as
        /// checked in by a guest PelnoLor knows.
        /// </summary>
        private static void CheckIn(PluginStand stand, Order order, string phone, string name)
        {
            stand.Server.PelnoLor.Users.Add(new PelnoLorApi.User { Id = "7", Phone = phone, FirstName = name });
            order.SetCheckinData(new CheckinData { UserPhone = phone, FirstName = name }, stand.Front);
        }

        /// <summary>
        /// There is no using block here: the notification streams are captured first and checked
        /// again after Dispose, to show the plugin removed every observer. That includes the static
        /// QuickPay subject, which must be cast to read HasObservers.
        /// </summary>
        [Fact]
        public void Start_RegistersPartsAndStopReleasesThem()
        {
            var stand = new PluginStand();
            var notifications = stand.Front.Notifications;
            try
            {
                Assert.IsType<PriroTiaPaymentProcessor>(stand.Front.RefusedPaymentSystems.Single());
                Assert.True(stand.Logged("PriroTiaPaymentProcessor\" was not registered."));
                Assert.True(notifications.OrderChanged.HasObservers && notifications.OrderStorned.HasObservers
                            && notifications.DeliveryOrderChanged.HasObservers && notifications.PersonalSessionChanged.HasObservers);
            }
            finally
            {
                stand.Dispose();
            }

            Assert.False(notifications.OrderChanged.HasObservers || notifications.OrderStorned.HasObservers
                         || notifications.DeliveryOrderChanged.HasObservers || notifications.PersonalSessionChanged.HasObservers
                         || notifications.PaymentScreenUpdated.HasObservers);
            Assert.False(((System.Reactive.Subjects.Subject<ZallaTix.Sdk.Models.Events.YandexQuickPayFailedPaymentEvent>)
                RxZallaTixEvents.QuickPayFailedPaymentEvents).HasObservers);
            Assert.True(stand.Logged("PelnoLor plugin stopped"));
        }

        [Fact]
        public void ClosedOrder_PurchaseIsCreatedInPelnoLor()
        {
            using var stand = new PluginStand();
            // Only the first order is checked in, yet both must become purchases.
            var order = stand.Front.AddOrder(("Soup", 150, 2), ("Tea", 40, 1));
            var next = stand.Front.AddOrder(("Tea", 40, 1));
            CheckIn(stand, order, "79000000001", "Anna");

            stand.Front.CloseOrder(order, stand.Cash);
            stand.Front.CloseOrder(next, stand.Cash);

            PluginStand.WaitFor(() => stand.Server.PelnoLor.Purchases.ContainsKey(order.Id.ToString())
                                      && stand.Server.PelnoLor.Purchases.ContainsKey(next.Id.ToString()));
            // 150 times 2 plus 40 is 340, and the two positions give two items. The order is
            // marked sent only after its purchase exists.
            var purchase = stand.Server.PelnoLor.Purchases[order.Id.ToString()];
            Assert.Equal((340m, "79000000001", 2), (purchase.Price, purchase.UserPhone, purchase.Items.Count));
            Assert.Equal("Cash", (string)purchase.Attributes["payment_type"]);
            PluginStand.WaitFor(order.IsSendedToPelnoLor);
        }

        /// <summary>
        /// PelnoLor is pointed at a port where nothing listens. The first of 25 attempts is logged,
        /// and the order stays unmarked.
        /// </summary>
        [Fact]
        public void ClosedOrder_PelnoLorUnreachableIsLoggedAndNotMarkedSent()
        {
            using var stand = new PluginStand(pelnoLorReachable: false);
            var order = stand.Front.AddOrder(("Soup", 150, 1));

            stand.Front.CloseOrder(order, stand.Cash);

            PluginStand.WaitFor(() => stand.Logged("attempt 1 of 25"));
            Assert.False(order.IsSendedToPelnoLor());
        }

        /// <summary>
        /// With the QuickPay type and fiscalize_zallatix_payments on, a storno deletes the
        /// purchase, queues the order id in FiscalizationRefundQueue.json and clears the check-in
        /// data.
        /// </summary>
        [Fact]
        public void Storno_DeletesPurchaseClearsCheckinAndQueuesQuickPayRefund()
        {
            using var stand = new PluginStand(settings => settings["fiscalize_zallatix_payments"] = true);
            var order = stand.Front.AddOrder(("Soup", 150, 2));
            CheckIn(stand, order, "79000000001", "Anna");
            stand.Front.CloseOrder(order, stand.QuickPay);
            PluginStand.WaitFor(() => stand.Server.PelnoLor.Purchases.ContainsKey(order.Id.ToString()));

            stand.Front.StornoOrder(order);

            PluginStand.WaitFor(() => !stand.Server.PelnoLor.Purchases.ContainsKey(order.Id.ToString()));
            Assert.Contains(order.Id.ToString(), File.ReadAllText(Path.Combine(stand.ConfigFolder, "FiscalizationRefundQueue.json")));
            PluginStand.WaitFor(() => order.GetCheckinData() == null);
        }

        [Fact]
        public void Storno_OfAnOrderWithoutCheckinOrQuickPay()
        {
            using var stand = new PluginStand(settings => settings["fiscalize_zallatix_payments"] = true);
            var order = stand.Front.AddOrder(("Soup", 150, 1));
            stand.Front.CloseOrder(order, stand.Cash);
            PluginStand.WaitFor(() => stand.Server.PelnoLor.Purchases.ContainsKey(order.Id.ToString()));

            // Asserted without waiting, so for a cash order without check-in the deletion is done
            // when StornoOrder returns.
            stand.Front.StornoOrder(order);

            Assert.Empty(stand.Server.PelnoLor.Purchases);
            Assert.False(File.Exists(Path.Combine(stand.ConfigFolder, "FiscalizationRefundQueue.json")));
            Assert.True(stand.Logged("deleted from PelnoLor"));
        }

        /// <summary>
        /// Both tokens are unpaid, so paying throws. The guestless order only gets the event
        /// logged, and the single tags/add request shows it added no tag.
        /// </summary>
        [Fact]
        public void FailedQuickPayPayment_TagsTheGuestAndPassesAnOrderWithoutOne()
        {
            using var stand = new QuickPayStand();
            var guestless = stand.AddOrderWithToken("bst-unpaid-1", SaleTokenState.Unpaid, ("Tea", 40, 1));
            Assert.ThrowsAny<Exception>(() => stand.Pay(guestless));
            PluginStand.WaitFor(() => stand.Plugin.Logged("QuickPay Failed Payment Event"));

            var order = stand.AddOrderWithToken("bst-unpaid-2", SaleTokenState.Unpaid, ("Soup", 150, 1));
            CheckIn(stand.Plugin, order, "79000000001", "Anna");
            Assert.ThrowsAny<Exception>(() => stand.Pay(order));

            var pelnoLor = stand.Plugin.Server;
            PluginStand.WaitFor(() => pelnoLor.PelnoLor.FindUser("79000000001").Tags.Contains("YA.PAY.ERROR.USER_DID_NOT_START_PAYMENT"));
            Assert.Single(pelnoLor.Requests, r => r.Path.EndsWith("tags/add"));
        }

        [Fact]
        public void Shift_OpenedAndClosedTagTheEmployee()
        {
            using var stand = new PluginStand();
            // The cashier's code serves as the guest phone, so the shift's open and close tags
            // land on that guest in that order.
            stand.Server.PelnoLor.Users.Add(new PelnoLorApi.User { Id = "9", Phone = stand.Front.Cashier.Code });

            stand.Front.OpenShift(stand.Front.Cashier);
            stand.Front.CloseShift(stand.Front.Cashier);

            Assert.Equal(new[] { "Employee открыл смену", "Employee закрыл смену" }, stand.Server.PelnoLor.FindUser(stand.Front.Cashier.Code).Tags);
        }

        [Fact]
        public void Delivery_GuestNameOnLastKitchenItemAndAttributesWhenClosedAndClientWithoutPhoneLeftAlone()
        {
            using var stand = new PluginStand();
            stand.Server.PelnoLor.Users.Add(new PelnoLorApi.User { Id = "7", Phone = "79000000001", FirstName = "Anna" });
            var client = new Client();
            client.Phones.Add(new Phone { Value = "+79000000001" });

            var withoutPhone = stand.Front.AddDeliveryOrder(new Client(), ("Soup", 150, 1));
            var delivery = stand.Front.AddDeliveryOrder(client, ("Soup", 150, 1), ("Pizza", 500, 1));
            var next = stand.Front.AddDeliveryOrder(client, ("Tea", 40, 1));

            // The stored phone lacks the plus that the client's phone has, yet the name is found.
            // It goes on the last item only, and the two info requests match the two deliveries
            // that have a phone.
            PluginStand.WaitFor(() => delivery.Items.Last().Comment?.Comment == "Anna" && next.Items.Single().Comment?.Comment == "Anna");
            Assert.Null(delivery.Items.First().Comment);
            Assert.Null(withoutPhone.Items.Single().Comment);
            Assert.Equal(2, stand.Server.Requests.Count(r => r.Path == "api/v2/users/info"));
            // Closing stores PelnoLorAttributes JSON on the order. No purchase is in the stub when
            // those attributes are seen.
            stand.Front.CloseOrder(delivery, stand.Cash);
            PluginStand.WaitFor(() => delivery.ExternalData.TryGetValue("PelnoLorAttributes", out var json)
                                      && (string)JObject.Parse(json)["delivery_type"] == "delivery" && JObject.Parse(json)["close_sate_time"].Type == JTokenType.Date);
            Assert.Empty(stand.Server.PelnoLor.Purchases);
        }

        [Fact]
        public void NewOrder_IsSentToBravanex()
        {
            using var stand = new PluginStand();

            var order = stand.Front.AddOrder(("Soup", 150, 2));

            PluginStand.WaitFor(() => stand.Server.Bravanex.Messages.Any(m => (string)m["order_id"] == order.Id.ToString()));
            var message = stand.Server.Bravanex.Messages.Last();
            // result_sum is 300 for two soups at 150, read from the last message.
            Assert.Equal((300m, "Soup"), ((decimal)message["result_sum"], (string)message["items"][0]["name"]));
        }

        [Fact]
        public void Bravanex_AbsentPipeIsLogged()
        {
            // The pipe name still goes into the settings, but nothing opens it.
            using var stand = new PluginStand(bravanexPipe: false);

            stand.Front.AddOrder(("Soup", 150, 2));

            PluginStand.WaitFor(() => stand.Logged("could not be reached"));
        }
    }
}

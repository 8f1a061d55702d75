/*
 * Drives the plugin through the front's screens and barcode scans, then checks what ends up on the
 * order and on the stub servers. Each test builds its own PluginStand through Stand. Its server
 * set-up holds one PelnoLor user and one SPRING promocode, so scans of that phone, that barcode or
 * that code are found. The payment-screen tests check check-in, discount, guest-name comments and
 * the Bravanex message. The edit-screen test checks that earlier results are cleared, and the scan
 * test checks where each kind of code goes. Effects of background work are awaited with
 * PluginStand.WaitFor rather than asserted at once.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Plugin.PelnoLor.App.Extensions.Order.PelnoLor;
using Plugin.PelnoLor.App.Helpers;
using Plugin.PelnoLor.App.Models;
using Resto.Front.Api.Extensions;
using Resto.Front.Api.InMemory;
using Stubs.Services;
using Xunit;

namespace Program.Tests.Plugin
{
    [Collection(HostCollection.Name)]
    public class ScreenJobsTests
    {
        /// <summary>
        /// Passing false makes the stand's PelnoLor calls fail, which the calc-failure test relies
        /// on.
        /// </summary>
        private static PluginStand Stand(bool pelnoLorReachable = true) => new PluginStand(pelnoLorReachable: pelnoLorReachable, serverSetUp: server =>
        {
            server.PelnoLor.Users.Add(new PelnoLorApi.User { Id = "7", Phone = "79000000001", FirstName = "Anna", Barcode = "1234567890" });
            server.PelnoLor.Promocodes.Add(new PelnoLorApi.Promocode { Number = "SPRING", DiscountPercent = 10 });
        });

        /// <summary>
        /// Single throws unless exactly one payment type has that key, so a missing or duplicated
        /// key fails the test here.
        /// </summary>
        private static PaymentType Type(PluginStand stand, string key) => stand.Front.PaymentTypes.Single(t => t.PaymentSystemKey == key);

        [Fact]
        public void PaymentScreen_CheckinDiscountGuestNameQuickPayAndBravanex()
        {
            using var stand = Stand();
            // The order total is 150 × 2 + 40 × 1 = 340, the base for the sums checked after the
            // payment screen.
            var order = stand.Front.AddOrder(("Soup", 150, 2), ("Tea", 40, 1));
            stand.Front.OpenOrderEditScreen(order);
            Assert.True(stand.Front.ScanBarcode("79000000001", order));
            Assert.True(stand.Front.ScanBarcode("SPRING", order));
            // This is set before the payment screen opens, and the 306 QuickPay item asserted
            // below rests on this sale data with is_add_payment_automatically set.
            order.ExternalData["PriroTiaData"] = new JObject
            {
                ["order_id"] = order.Id, ["sale_token"] = "bst-1", ["is_add_payment_automatically"] = true
            }.ToString();

            stand.Front.GoToPaymentScreen(order);

            Assert.Equal("hall", (string)JObject.Parse(order.ExternalData["PelnoLorAttributes"])["delivery_type"]);
            Assert.True(stand.Server.PelnoLor.FindUser("79000000001").CheckedIn);
            // 34 is 10% of 340, in line with the SPRING promocode's 10 percent, and the QuickPay
            // item takes the rest: 340 − 34 = 306.
            Assert.Equal(34m, order.PaymentItems.Single(p => p.Type == Type(stand, "PelnoLorDiscount")).Sum);
            Assert.Equal(306m, order.PaymentItems.Single(p => p.Type == stand.QuickPay).Sum);
            // The checked-in first name becomes the comment on every item of the order.
            Assert.All(order.Items, item => Assert.Equal("Anna", item.Comment.Comment));
            // The Bravanex message arrives later, so it is polled for; it carries the same
            // discount and guest name.
            PluginStand.WaitFor(() => stand.Server.Bravanex.Messages.Any(m => (decimal)m["discount"] == 34m && (string)m["guest_name"] == "Anna"));
        }

        [Fact]
        public void PaymentScreen_CalcFailingGoesOnWithoutDiscount()
        {
            using var stand = Stand(pelnoLorReachable: false);
            var order = stand.Front.AddOrder(("Soup", 150, 2));

            stand.Front.GoToPaymentScreen(order);

            // With PelnoLor unreachable, the screen shows a popup offering a retry, adds no
            // payment items and logs that it goes on without the calc.
            Assert.Contains(stand.Front.ViewManager.Shown, popup => popup.Contains("Повторить?"));
            Assert.Empty(order.PaymentItems);
            Assert.True(stand.Logged("goes on without the calc of PelnoLor"));
        }

        [Fact]
        public void PaymentScreen_WithoutCheckinOrWithCommentsOff()
        {
            using var stand = Stand();
            var anonymous = stand.Front.AddOrder(("Soup", 150, 2));
            // Without check-in data no checkin/start request is sent and item comments stay empty,
            // yet calc/light is still requested, only without user_phone.
            stand.Front.GoToPaymentScreen(anonymous);
            Assert.DoesNotContain(stand.Server.Requests, r => r.Path.EndsWith("checkin/start"));
            Assert.Null(anonymous.Items.Single().Comment);
            Assert.Contains(stand.Server.Requests, r => r.Path.EndsWith("calc/light") && r.Query["user_phone"] == null);

            var commentsOff = stand.Front.AddOrder(("Soup", 150, 2));
            // Once item comments are off for the table's section, check-in data alone writes no
            // comment, and the reason is logged.
            commentsOff.Tables.Single().RestaurantSection.OrderItemCommentsEnabled = false;
            commentsOff.SetCheckinData(new CheckinData { UserPhone = "79000000001", FirstName = "Anna" }, stand.Front);
            stand.Front.GoToPaymentScreen(commentsOff);
            Assert.Null(commentsOff.Items.Single().Comment);
            Assert.True(stand.Logged("OrderItemCommentsEnabled is false"));
        }

        [Fact]
        public void OrderEditScreen_ClearsPrefersAndCommentsAndSendsToBravanex()
        {
            using var stand = Stand();
            var order = stand.Front.AddOrder(("Soup", 150, 2));
            // Of these three items, the PelnoLor discount and PelnoLor ones are removed when the
            // edit screen opens; the cash item, marked not external, stays.
            order.PaymentItems.Add(new PaymentItem { Sum = 30, Type = Type(stand, "PelnoLorDiscount") });
            order.PaymentItems.Add(new PaymentItem { Sum = 50, Type = Type(stand, "PelnoLor") });
            order.PaymentItems.Add(new PaymentItem { Sum = 20, Type = stand.Cash, IsExternal = false });
            order.Items.Single().Comment = new ItemComment { Comment = "Anna" };

            stand.Front.OpenOrderEditScreen(order);

            // The clean-up runs in the background, so the test waits until only one item is left
            // and the name comment is gone.
            PluginStand.WaitFor(() => order.PaymentItems.Count == 1 && order.Items.Single().Comment == null);
            Assert.Equal(stand.Cash, order.PaymentItems.Single().Type);
            PluginStand.WaitFor(() => stand.Server.Bravanex.Messages.Any(m => (string)m["order_id"] == order.Id.ToString()));
            // The test also waits for the log line saying a window could not be shown.
            PluginStand.WaitFor(() => stand.Logged("The window could not be shown"));
        }

        [Fact]
        public void Scans_EachKindReachesItsHelper()
        {
            using var stand = Stand();
            stand.Server.PelnoLor.Users.Add(new PelnoLorApi.User { Id = "8", Phone = "79000000002", FirstName = "Boris" });
            var order = stand.Front.AddOrder(("Soup", 150, 2));

            // Five kinds of scan on one order: an s_p: JSON payload with a phone, a user barcode,
            // a phone with a plus, a promocode and an OEM- code. Each returns true and sets its
            // part of the order data.
            Assert.True(stand.Front.ScanBarcode("s_p:{\"phone\":\"+79000000002\"}", order));
            Assert.Equal("Boris", order.GetCheckinData().FirstName);
            Assert.True(stand.Front.ScanBarcode("1234567890", order));
            // A barcode scan after a phone scan replaces the check-in with the barcode's user.
            Assert.Equal(("Anna", "1234567890"), (order.GetCheckinData().FirstName, order.GetCheckinData().Barcode));
            Assert.True(stand.Front.ScanBarcode("+79000000002", order));
            // The leading plus is dropped before the phone is stored.
            Assert.Equal("79000000002", order.GetCheckinData().UserPhone);
            Assert.True(stand.Front.ScanBarcode("SPRING", order));
            Assert.Equal(("SPRING", PromocodeHelper.PromocodeStatus.Applied), (order.GetPromocodeData(), order.GetPromocodeStatus()));
            Assert.True(stand.Front.ScanBarcode("OEM-100245", order));
            // Only the text after the OEM- prefix is stored as the client login.
            Assert.Equal("100245", order.ExternalData["OemClientLogin"]);

            // An unknown promocode, a lone character and an unknown phone are all refused, and the
            // applied SPRING promocode is left in place.
            Assert.False(stand.Front.ScanBarcode("WINTER", order));
            Assert.False(stand.Front.ScanBarcode("?", order));
            Assert.False(stand.Front.ScanBarcode("79000000009", order));
            Assert.Equal("SPRING", order.GetPromocodeData());
        }
    }
}

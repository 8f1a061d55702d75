/*
 * Turns an iikoFront order, its checked-in guest and a PelnoLor calc response into the
 * BravanexOrderHandler that is sent to the Bravanex app.
 */
using System.Linq;
using Clients.PelnoLor.ResponceContent;
using Plugin.PelnoLor.App.Models;
using Plugin.PelnoLor.App.Models.Bravanex;
using Resto.Front.Api.Data.Orders;

namespace Plugin.PelnoLor.App.Extensions.Order.Bravanex
{
    /// <summary>
    /// Only cooking items become lines, so other kinds of item are left out. The discount is the
    /// sum of the calc's position discounts, or 0 where the calc, cart or positions are null, and
    /// the guest fields stay null without check-in data.
    /// </summary>
    public static class BravanexOrderExtensions
    {
        /// <summary>The order as the Bravanex app shows it, with the checked-in guest and the discount of the calc.</summary>
        public static BravanexOrderHandler GetOrderForBravanex(this IOrder order, CheckinData checkinData, CalcResponceContent calc) =>
            new BravanexOrderHandler
            {
                OrderId = order.Id,
                Number = order.Number,
                Status = order.Status.ToString(),
                Items = order.Items.OfType<IOrderCookingItem>().Select(item => new BravanexOrderItem
                {
                    Name = item.Product?.Name,
                    Amount = item.Amount,
                    Price = item.Price,
                    Sum = item.ResultSum
                }).ToList(),
                ResultSum = order.ResultSum,
                Discount = calc?.Cart?.Positions?.Sum(position => position.Discount) ?? 0,
                GuestName = checkinData?.FirstName,
                GuestPhone = checkinData?.UserPhone,
                GuestBalance = checkinData?.Balance
            };
    }
}

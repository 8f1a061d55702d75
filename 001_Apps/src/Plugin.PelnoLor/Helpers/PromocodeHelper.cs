/*
 * Searches a promocode through the PelnoLor promocode client taken from the plugin's Ninject
 * kernel, optionally for the guest with a given phone, and reads only the first promocode in the
 * answer. CheckPromocode turns that search into a status. TryGetServiceMessage applies the same
 * applicability rules but returns the cashier's message instead. Each call makes its own search
 * request.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.Params;
using Clients.PelnoLor.ResponceContent;
using Ninject;
using RestSharp;

namespace Plugin.PelnoLor.App.Helpers
{
    /// <summary>
    /// Promocodes as PelnoLor knows them.
    /// </summary>
    public static class PromocodeHelper
    {
        public enum PromocodeStatus
        {
            Default,
            Applied,
            NotFound,
            NotAvailable,
            Disabled,
            TimeOut,
            MtsCashBackNotFound,
            MtsCashBackNotAvailable,
            MtsPassNotAvailable,
            MtsPassInactive
        }

        /// <summary>
        /// A blank phone sends no user id at all, rather than an empty phone, so the search is made
        /// without a guest.
        /// </summary>
        private static RestResponse<PromocodesResponceContent> Search(string promocode, string phone) =>
            PluginContext.Kernel.Get<IPromocodeClient>().SearchPromocode(promocode,
                string.IsNullOrWhiteSpace(phone) ? (KeyValuePair<UserIdParam, object>?)null : new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone));

        /// <summary>Whether the promocode can be applied for the guest with that phone.</summary>
        public static PromocodeStatus CheckPromocode(string promocode, string phone = null)
        {
            if (string.IsNullOrWhiteSpace(promocode))
                return PromocodeStatus.Default;
            var response = Search(promocode, phone);
            // Status code 0 means no HTTP answer arrived. It, a client timeout and a 504 all count
            // as a timeout, and they are checked before the data so that a lost answer is not
            // reported as NotFound.
            if (response.ResponseStatus == ResponseStatus.TimedOut || response.StatusCode == 0 || response.StatusCode == HttpStatusCode.GatewayTimeout)
                return PromocodeStatus.TimeOut;
            var found = response.Data?.Promocodes?.FirstOrDefault();
            if (found == null)
                return PromocodeStatus.NotFound;
            if (found.Group != null && !found.Group.IsEnabled)
                return PromocodeStatus.Disabled;
            return found.CanBeApplied && !found.IsExpired ? PromocodeStatus.Applied : PromocodeStatus.NotAvailable;
        }

        /// <summary>
        /// The message for the cashier of the marketing action that an applicable promocode gives, empty where it has
        /// none; null where the promocode can't be applied.
        /// </summary>
        public static string TryGetServiceMessage(string promocode, string phone)
        {
            var found = Search(promocode, phone).Data?.Promocodes?.FirstOrDefault();
            // Same rules as CheckPromocode, since && binds tighter than ||. A timed-out search has
            // no data, so it also gives null here.
            if (found == null || found.Group != null && !found.Group.IsEnabled || !found.CanBeApplied || found.IsExpired)
                return null;
            // MarketingAction is used over PossibleMarketingAction when it is not null, and the
            // first non-blank ServiceMsg wins: for example, messages "" and "Gift" give "Gift".
            return (found.MarketingAction ?? found.PossibleMarketingAction)?.Select(action => action.ServiceMsg)
                .FirstOrDefault(message => !string.IsNullOrWhiteSpace(message)) ?? string.Empty;
        }
    }
}

using System;
using System.Collections.Generic;
using Clients.PelnoLor.Params;
using Newtonsoft.Json.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.PelnoLor.App.Helpers
{
    /// <summary>
    /// Quick check-in: the code that the guest's PelnoLor app shows, "s_p:" (or "s-p:", or "ы_зЖ" typed in the Russian
    /// layout) followed by the guest: a JSON object with "phone" or "identificator", or the identificator alone.
    /// </summary>
    public static class QuickCheckinHelper
    {
        private static readonly string[] Prefixes = { "s_p:", "s-p:", "ы_зЖ" };

        /// <summary>Who the quick check-in code names.</summary>
        private static KeyValuePair<UserIdParam, object> GetUserId(string code)
        {
            var value = code.Replace("\n", string.Empty).Trim();
            foreach (var prefix in Prefixes)
                if (value.StartsWith(prefix))
                    value = value.Substring(prefix.Length).Trim();

            if (value.StartsWith("{"))
            {
                var json = JObject.Parse(value);
                var phone = (string)json["phone"];
                if (!string.IsNullOrWhiteSpace(phone))
                    return new KeyValuePair<UserIdParam, object>(UserIdParam.Phone, phone.Replace("+", string.Empty));
                value = (string)json["identificator"];
            }

            return new KeyValuePair<UserIdParam, object>(UserIdParam.Barcode, value);
        }

        /// <summary>Checks the guest of the code in to the order and shows the guest's information.</summary>
        public static bool ScanAndNavigate(string code, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            try
            {
                if (BarcodeScannedHelper.CheckIn(GetUserId(code), code, order, operationService, viewManager))
                    return true;
                operationService.AddErrorMessage("Гость не найден по коду быстрого чекина");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Quick check-in failed: {ErrorMessage}", ex.Message);
            }

            return false;
        }
    }
}

using System.Collections.Generic;
using Newtonsoft.Json;

namespace Plugin.PelnoLor.App.Helpers.Config
{
    /// <summary>
    /// The plugin's own settings: what it does, and the servers and hosts it talks to.
    /// </summary>
    public class PluginConfig
    {
        /// <summary>The country whose phone code a phone number without one gets.</summary>
        [JsonProperty("country")]
        public string Country { get; set; } = "RU";

        /// <summary>
        /// Feature flags. A key missing from the JSON leaves the flag false.
        /// </summary>
        [JsonProperty("enabled_bonus_write_off")]
        public bool EnabledBonusWriteOff { get; set; }

        [JsonProperty("enabled_cheque_processor")]
        public bool EnabledChequeProcessor { get; set; }

        /// <summary>
        /// PluginButtonsEventsHandler reads this flag to add the MTS menu buttons.
        /// </summary>
        [JsonProperty("enabled_mts_premium")]
        public bool EnabledMtsPremium { get; set; }

        [JsonProperty("enabled_mts_cashback")]
        public bool EnabledMtsCashback { get; set; }

        /// <summary>
        /// Null when the key is absent.
        /// </summary>
        [JsonProperty("mts_premium_authorization_token")]
        public string MtsPremiumAuthorizationToken { get; set; }

        [JsonProperty("mts_premium_location_id")]
        public string MtsPremiumLocationId { get; set; }

        /// <summary>The address of the point of sale, sent to PelnoLor with each purchase.</summary>
        [JsonProperty("point_of_sale_address")]
        public string PointOfSaleAddress { get; set; }

        /// <summary>Send the orders paid with QuickPay, and their refunds, to the Atol connector.</summary>
        [JsonProperty("fiscalize_zallatix_payments")]
        public bool FiscalizeZallaTixPayments { get; set; }

        /// <summary>
        /// This default is used only when the key is missing. An explicit null in the JSON replaces
        /// it with null.
        /// </summary>
        [JsonProperty("quickpay_server")]
        public string QuickPayServer { get; set; } = "https://pay.yandex.ru";

        [JsonProperty("quickpay_authorization_token")]
        public string QuickPayAuthorizationToken { get; set; } = "<AUTHORIZATION_TOKEN>";

        /// <summary>The Atol connector that fiscalizes the QuickPay payments.</summary>
        [JsonProperty("atol_connector_server")]
        public string AtolConnectorServer { get; set; }

        /// <summary>Where the plugin fetches its remote settings.</summary>
        [JsonProperty("remote_config_server")]
        public string RemoteConfigServer { get; set; }

        /// <summary>The hosts pinged to check the internet connection; any that answers will do.</summary>
        [JsonProperty("internet_check_hosts", ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<string> InternetCheckHosts { get; set; } = new List<string> { "www.google.com", "www.loyalty-host.example" };

        /// <summary>The name of the local pipe of the Bravanex app.</summary>
        [JsonProperty("bravanex_pipe_name")]
        public string BravanexPipeName { get; set; } = "Bravanex";
    }
}

/*
 * BaseAddress must parse as an absolute URI or GenericHttpClient's constructor throws. The timeout
 * defaults to 30 seconds and the headers to none.
 */
using System;
using System.Collections.Generic;

namespace Clients.General.HttpClient.Models.Configurations
{
    public class HttpClientOptions
    {
        public string BaseAddress { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(30);

        public Dictionary<string, string> Headers { get; set; } = new Dictionary<string, string>();
    }
}

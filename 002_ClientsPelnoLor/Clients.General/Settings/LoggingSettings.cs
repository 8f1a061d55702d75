using System;
using Clients.General.Enums;
using RestSharp;

namespace Clients.General.Settings
{
    public class LoggingSettings
    {
        public HandlingType ContentHandling { get; set; } = HandlingType.Raw;

        /// <summary>
        /// Builds the log line of a response; null means the function has logged what it wanted itself.
        /// </summary>
        public Func<RestResponse, LoggingSettings, string> GetLogStringFunc { get; set; }
    }
}

/*
 * Asks the remote API to send an SMS code to a phone number. It builds a client from the login
 * client's config, issues one GET with a fixed text parameter and the phone, and returns the typed
 * response. Exceptions thrown while the request is built or sent are logged and returned inside a
 * RestResponse rather than thrown.
 */
using System;
using Clients.General.Extensions;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Extensions;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.ResponceContent;
using RestSharp;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.PelnoLor.Clients
{
    /// <summary>
    /// Provides a method for sending SMS codes.
    /// </summary>
    public class SenderClient : BaseClient, ISenderClient
    {
        private const string UriPathForSendSmsCode = "api/v2/sender/messages/send/sms-code";
        private const string NameParamText = "text";
        private const string NameParamPhone = "phone";
        /// <summary>
        /// Sent unchanged as the text parameter on every request; only the phone varies between
        /// calls.
        /// </summary>
        private const string SmsText = "$[sms_code]";

        public SenderClient(ILoginClient loginClient, ILogger logger, IRequestItemProcessingService processingService, LazyCache.IAppCache appCache) : base(loginClient, logger, processingService, appCache)
        {
        }

        /// <summary>
        /// Sends an SMS code to the specified phone number.
        /// </summary>
        /// <param name="phone">The recipient's phone number.</param>
        /// <returns>The response containing the SMS code details.</returns>
        public RestResponse<SmsCodeResponceContent> SendSmsCode(string phone)
        {
            var pelnolorConfig = LoginClient.Config;
            // CreateClient is outside the try, so its exceptions reach the caller; the using
            // disposes the client on both the success path and the error path.
            var client = CreateClient(pelnolorConfig, LoginClient);
            using (client)
            {
                try
                {
                    var request = new RestRequest
                    {
                        Resource = UriPathForSendSmsCode,
                        Method = Method.Get,
                        Timeout = (int)TimeSpan.FromSeconds(10).TotalMilliseconds
                    }
                        .AddParameterIfNotNull(NameParamText, SmsText)
                        .AddParameterIfNotNull(NameParamPhone, phone);
                    // Plain Execute with a 10-second timeout: unlike the purchase calls, no retry
                    // attempts or interval are passed.
                    return client.Execute<SmsCodeResponceContent>(request, Logger);
                }
                catch (Exception ex)
                {
                    Logger.Error(ex, "An error occurred while sending SMS: {ErrorMessage}", ex.Message);
                    return new RestResponse<SmsCodeResponceContent>() { ErrorException = ex, ErrorMessage = ex.Message };
                }
            }
        }
    }
}

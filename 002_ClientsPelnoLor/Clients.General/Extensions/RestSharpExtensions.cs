/*
 * Helpers that wrap RestSharp for the PelnoLor REST clients: turning values into query parameters,
 * executing with logging, retrying failed calls with Polly and caching successful answers in
 * LazyCache. Every executing method goes through LogResponse. CachedExecute and SafeExecute<T>
 * both build on Execute<T>, so each HTTP attempt is logged once. Retries cover only transport
 * failures and 5xx answers. The cache keeps only successful answers whose JSON body does not
 * report status error.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Net;
using Clients.General.Enums;
using Clients.General.Settings;
using LazyCache;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Polly;
using RestSharp;
using Serilog;

namespace Clients.General.Extensions
{
    public static class RestSharpExtensions
    {
        /// <summary>
        /// Used by CachedExecute when no lifetime is given.
        /// </summary>
        private static readonly TimeSpan DefaultCacheLifetime = TimeSpan.FromMinutes(1);

        /// <summary>
        /// Adds a query parameter unless its value is null; lists are sent comma separated, objects as JSON.
        /// </summary>
        public static RestRequest AddParameterIfNotNull(this RestRequest request, string name, object value)
        {
            // Only a null text skips the parameter; an empty string is still added.
            var text = ToParameterValue(value);
            return text == null ? request : request.AddParameter(name, text);
        }

        private static string ToParameterValue(object value)
        {
            // Case order matters. A string is a sequence of chars, so its case comes before
            // IEnumerable. Enum and DateTime both implement IFormattable, so their cases come
            // first, which sends an enum as its number and a date without its time. For example,
            // DayOfWeek.Monday gives 1, 1.5m gives 1.5 in any culture, a list of "a" and "b" gives
            // a,b, and a list of ints goes to JSON as [1,2].
            switch (value)
            {
                case null:
                    return null;
                case string text:
                    return text;
                case Enum enumValue:
                    return Convert.ToInt32(enumValue, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture);
                case bool flag:
                    return flag ? "true" : "false";
                case DateTime date:
                    return date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                // An empty list passes the All test and is sent as an empty value rather than
                // skipped.
                case IEnumerable items when items.Cast<object>().All(item => item is string):
                    return string.Join(",", items.Cast<string>());
                default:
                    // Other objects become compact JSON with null properties dropped.
                    return JsonConvert.SerializeObject(value, Formatting.None, new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore });
            }
        }

        /// <summary>
        /// Executes once and logs the response; the caller reads IsSuccessful and ErrorMessage from
        /// the result.
        /// </summary>
        public static RestResponse<T> Execute<T>(this RestClient client, RestRequest request, ILogger logger, LoggingSettings loggingSettings = null)
        {
            var response = client.Execute<T>(request);
            LogResponse(response, logger, loggingSettings);
            return response;
        }

        /// <summary>
        /// With the defaults the request is sent up to four times, once plus three retries one
        /// second apart; the last response is returned even if it still failed.
        /// </summary>
        public static RestResponse SafeExecute(this RestClient client, RestRequest request, ILogger logger, int retryAttempts = 3, int retryInterval = 1)
        {
            return RetryPolicy<RestResponse>(logger, retryAttempts, retryInterval)
                .Execute(() =>
                {
                    // Logged inside the retried lambda, so every attempt is logged, not only the
                    // last.
                    var response = client.Execute(request);
                    LogResponse(response, logger, null);
                    return response;
                });
        }

        public static RestResponse<T> SafeExecute<T>(this RestClient client, RestRequest request, ILogger logger, int retryAttempts = 3, int retryInterval = 1)
        {
            // Execute<T> logs each attempt itself, so nothing is logged here.
            return RetryPolicy<RestResponse<T>>(logger, retryAttempts, retryInterval)
                .Execute(() => client.Execute<T>(request, logger));
        }

        /// <summary>
        /// Executes the request once per <paramref name="lifetime"/>: a successful response that is not a refusal (body status "error") is kept in the cache under
        /// <paramref name="cacheKey"/> (by default the method, the address and the parameters of the request).
        /// </summary>
        public static RestResponse<T> CachedExecute<T>(this RestClient client, RestRequest request, ILogger logger, IAppCache appCache,
            TimeSpan? lifetime = null, string cacheKey = null, LoggingSettings loggingSettings = null)
        {
            // A caller's key lets different requests share or separate cache entries regardless of
            // their parameters.
            var key = cacheKey ?? GetCacheKey(client, request);
            // A hit returns the response object stored earlier, with no request and no log line.
            if (appCache.TryGetValue(key, out RestResponse<T> cached))
                return cached;

            var response = client.Execute<T>(request, logger, loggingSettings);
            // Failures and refusals are not stored, so the next call goes to the server again.
            if (response.IsSuccessful && !IsRefusal(response.Content))
                appCache.Add(key, response, DateTimeOffset.Now.Add(lifetime ?? DefaultCacheLifetime));
            return response;
        }

        /// <summary>
        /// A body that is empty or not a JSON object counts as no refusal; a missing status reads
        /// as null and also counts as none.
        /// </summary>
        private static bool IsRefusal(string content)
        {
            try
            {
                return content != null && string.Equals((string)JObject.Parse(content)["status"], "error", StringComparison.OrdinalIgnoreCase);
            }
            catch (JsonException)
            {
                return false;
            }
        }

        private static string GetCacheKey(RestClient client, RestRequest request)
        {
            // Headers are left out, so a new Authorization token does not split the cache; sorting
            // by name makes the order of AddParameter calls irrelevant.
            var parameters = request.Parameters
                .Where(parameter => parameter.Type != ParameterType.HttpHeader)
                .OrderBy(parameter => parameter.Name)
                .Select(parameter => $"{parameter.Name}={parameter.Value}");
            // Method, base URL and resource are joined directly, then the parameters follow: b=2
            // and a=1 on GET users give "GET <base>users?a=1&b=2".
            return $"{request.Method} {client.Options.BaseUrl}{request.Resource}?{string.Join("&", parameters)}";
        }

        private static Policy<TResponse> RetryPolicy<TResponse>(ILogger logger, int retryAttempts, int retryInterval)
            where TResponse : RestResponse
        {
            // Retries when the call did not complete (timeout, network error, abort) or the server
            // answered 5xx, with a fixed delay of retryInterval seconds; 4xx answers are returned
            // at once, and each warning names the failed attempt out of retryAttempts.
            return Policy
                .HandleResult<TResponse>(response => response.ResponseStatus != ResponseStatus.Completed || (int)response.StatusCode >= 500)
                .WaitAndRetry(retryAttempts, _ => TimeSpan.FromSeconds(retryInterval),
                    (result, delay, attempt, _) => (logger ?? Log.Logger).Warning(
                        "Request {Resource} failed ({Error}), attempt {Attempt} of {Attempts}",
                        result.Result?.Request?.Resource, result.Result?.ErrorMessage ?? result.Result?.StatusCode.ToString(), attempt, retryAttempts));
        }

        private static void LogResponse(RestResponse response, ILogger logger, LoggingSettings settings)
        {
            logger ??= Log.Logger;
            // A custom formatter replaces the default lines entirely; if it returns null, nothing
            // more is logged.
            if (settings?.GetLogStringFunc != null)
            {
                var line = settings.GetLogStringFunc(response, settings);
                if (line != null)
                    logger.Information(line);
                return;
            }

            // The body is dropped only when settings exist and ask for None; with no settings it
            // is logged.
            var content = settings?.ContentHandling == HandlingType.None ? null : response.Content;
            // Success goes to Debug and failure to Warning; a status code of 0, meaning no HTTP
            // answer, is logged as null.
            if (response.IsSuccessful)
                logger.Debug("{Resource}: {StatusCode} {Content}", response.Request?.Resource, (int)response.StatusCode, content);
            else
                logger.Warning("{Resource}: {StatusCode} {Error} {Content}", response.Request?.Resource,
                    response.StatusCode == 0 ? (HttpStatusCode?)null : response.StatusCode, response.ErrorMessage, content);
        }
    }
}

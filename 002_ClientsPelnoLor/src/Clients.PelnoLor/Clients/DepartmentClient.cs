/*
 * Wraps the partner department and department-tag endpoints: reading the department list, tag
 * categories and tags, and creating, attaching and deleting tags and categories. Each public
 * method reads LoginClient.Config once, builds a client from it with CreateClient, adds the
 * configured store_department_id plus its own query values, and runs the request. The three read
 * methods go through CachedExecute with the injected AppCache and a three-hour span, while the
 * five that change data call Execute directly. Every method turns an exception thrown after the
 * client is built into a RestResponse carrying ErrorException and ErrorMessage, so callers inspect
 * the response rather than catch.
 */
using System;
using System.Linq;
using Clients.General.Enums;
using Clients.General.Extensions;
using Clients.General.HttpClient.DelegatingHandlers;
using Clients.General.Settings;
using Clients.PelnoLor.Base;
using Clients.PelnoLor.Extensions;
using Clients.PelnoLor.Interfaces;
using Clients.PelnoLor.ResponceContent;
using LazyCache;
using Newtonsoft.Json;
using RestSharp;
using Serilog;
using TerminalMonitoring.Sdk.Interfaces;

namespace Clients.PelnoLor.Clients
{
    /// <summary>
    /// Holds no per-request state of its own, only constants; each call builds, uses and disposes
    /// its own client, relying on the LoginClient, Logger and AppCache kept by BaseClient.
    /// </summary>
    public class DepartmentClient : BaseClient, IDepartmentClients
    {
        /// <summary>
        /// Query key added to every request in this class, always filled from
        /// config.StoreDepartmentId.
        /// </summary>
        private const string StoreDepartmentIdKey = "store_department_id";
        private const string NameQueryParam = "name";
        private const string CategoryIdQueryParam = "category_id";
        private const string TagIdQueryParam = "tag_id";
        private const string DepartmentIdQueryParam = "department_id";

        /// <summary>
        /// Resource paths for the eight calls below; reads, creates, adds and deletes are all sent
        /// with Method.Get, so their values travel as request parameters rather than a body.
        /// </summary>
        private const string UriPathForGetDepartmentName = "api/v2/partners/departments/list";
        private const string UriPathForGetDepartmentsTagsCategory = "api/v2/partners/departments/tags/category/list";
        private const string UriPathForGetDepartmentsTags = "api/v2/partners/departments/tags/list";
        private const string UriPathForCreateDepartmentsTagsCategory = "api/v2/partners/departments/tags/category/create";
        private const string UriPathForCreateDepartmentsTags = "api/v2/partners/departments/tags/create";
        private const string UriPathForDeleteDepartmentsTagsCategory =
            "api/v2/partners/departments/tags/category/delete";
        private const string UriPathForDeleteDepartmentsTags = "api/v2/partners/departments/tags/delete";

        private const string UriPathForAddDepartmentsTags = "api/v2/partners/departments/tags/add";

        /// <summary>
        /// Only forwards its dependencies to BaseClient; nothing is stored in this class.
        /// </summary>
        public DepartmentClient(ILoginClient loginClient, ILogger logger, IRequestItemProcessingService processingService, IAppCache appCache) : base(loginClient, logger, processingService, appCache)
        {
        }

        public RestResponse<DepartmentResponseContent> GetDepartment()
        {
            // Config is copied to a local once so that the client and the store_department_id
            // parameter come from the same configuration snapshot.
            var config = LoginClient.Config;
            // Declared before the try, so an exception from CreateClient is not caught here and
            // reaches the caller; the using disposes the client when the method returns.
            using var client = CreateClient(config, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForGetDepartmentName,
                    Method = Method.Get
                }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId);

                // Cached read: AppCache and a three-hour span are handed to CachedExecute, and the
                // logging settings ask for JSON content handling plus a custom log-string
                // function.
                return client.CachedExecute<DepartmentResponseContent>(
                    restRequest,
                    Logger,
                    AppCache,
                    TimeSpan.FromHours(3),
                    loggingSettings: new LoggingSettings
                        {
                            ContentHandling = HandlingType.Json,
                            GetLogStringFunc = (args, settings) =>
                            {
                                // Logs the name of the department whose ID matches the configured
                                // store_department_id; for example StoreDepartmentId "15" and a
                                // department with ID 15 logs that department's name, while a
                                // configured "015" matches nothing because the match compares
                                // ID.ToString() as a string.
                                try
                                {
                                    if (args.Content != null)
                                    {
                                        // Parses the raw body separately from the typed result; a
                                        // null Departments list or no matching department yields a
                                        // null Name through the ?. chain rather than an exception.
                                        var content = JsonConvert.DeserializeObject<DepartmentResponseContent>(args.Content);
                                        if (content != null)
                                        {
                                            // Writes through the static Serilog Log, not the
                                            // injected Logger; the doubled braces in the
                                            // interpolated string become single {ConfigId} and
                                            // {Name} placeholders that Serilog fills from the two
                                            // arguments.
                                            Log.Information($"Выполнен запрос `api/v2/partners/departments/list`. Для store_department_id {{ConfigId}} был найден департамент {{Name}}: ", config.StoreDepartmentId, 
                                                content.Departments?.FirstOrDefault(x => x.ID.ToString() == config.StoreDepartmentId)?.DepartmentName);
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    // Malformed JSON or any other failure while building this log
                                    // entry is only logged at Information level and never escapes
                                    // the function.
                                    Log.Information($"Выполнен запрос `api/v2/partners/departments/list`. Не удалось залогировать департамент по Id из конфигурации: {{ErrorMessage}}", ex.Message);
                                }

                                // Returns null on every path; the logging above is the function's
                                // only effect.
                                return null;
                            }
                        });
            }
            catch (Exception exception)
            {
                // The error is logged with the exception attached, and the returned response keeps
                // it in ErrorException so callers can tell a failed call from an empty result.
                Logger.Error(exception, "The request for information on the department ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<DepartmentResponseContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        public RestResponse<DepartmentsTagsCategoryResponseContent> GetDepartmentTagsCategory()
        {
            var config = LoginClient.Config;
            using var client = CreateClient(config, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForGetDepartmentsTagsCategory,
                    Method = Method.Get
                }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId);
                // Same three-hour cached read as GetDepartment, but without the custom log
                // function.
                return client.CachedExecute<DepartmentsTagsCategoryResponseContent>(
                    restRequest,
                    Logger,
                    AppCache,
                    TimeSpan.FromHours(3));
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for information on the department tags category ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<DepartmentsTagsCategoryResponseContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        public RestResponse<DepartmentsTagsResponseContent> GetDepartmentTags()
        {
            var config = LoginClient.Config;
            using var client = CreateClient(config, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForGetDepartmentsTags,
                    Method = Method.Get
                }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId);
                // Cached with the same three-hour span as the category list.
                return client.CachedExecute<DepartmentsTagsResponseContent>(
                    restRequest,
                    Logger,
                    AppCache,
                    TimeSpan.FromHours(3));
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for information on the department tags ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<DepartmentsTagsResponseContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        public RestResponse<DepartmentsTagsCategoryCreateResponseContent> CreateTagsCategory(string categoryName)
        {
            var config = LoginClient.Config;
            using var client = CreateClient(config, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForCreateDepartmentsTagsCategory,
                    Method = Method.Get
                }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId)
                .AddParameterIfNotNull(NameQueryParam, categoryName);
                // Not cached: every create goes to the server, so calling twice with the same name
                // sends two requests.
                return client.Execute<DepartmentsTagsCategoryCreateResponseContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for create on the department tags category ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<DepartmentsTagsCategoryCreateResponseContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
        public RestResponse<DepartmentsTagsCreateResponseContent> CreateTag(string tagName, int categoryId)
        {
            var config = LoginClient.Config;
            using var client = CreateClient(config, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForCreateDepartmentsTags,
                    Method = Method.Get
                }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId)
                .AddParameterIfNotNull(NameQueryParam, tagName)
                .AddParameterIfNotNull(CategoryIdQueryParam, categoryId);
                return client.Execute<DepartmentsTagsCreateResponseContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for create on the department tags ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<DepartmentsTagsCreateResponseContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        public RestResponse<DepartmentsTagsAddResponseContent> AddTagToDepartment(int tagId, int? departmentId)
        {
            var config = LoginClient.Config;
            using var client = CreateClient(config, LoginClient);
            // TryParse leaves defaultDepartmentId at 0 when StoreDepartmentId is null or not a
            // number; for example "42" gives 42 and "abc" gives 0.
            int.TryParse(config.StoreDepartmentId, out var defaultDepartmentId);
            
            try
            {
                // department_id falls back to the configured department: departmentId 7 sends 7,
                // null with StoreDepartmentId "42" sends 42, and null with an unparsable id sends
                // 0, while store_department_id still carries the raw configured string.
                var restRequest = new RestRequest
                    {
                        Resource = UriPathForAddDepartmentsTags,
                        Method = Method.Get
                    }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId)
                    .AddParameterIfNotNull(TagIdQueryParam, tagId)
                    .AddParameterIfNotNull(DepartmentIdQueryParam, departmentId ?? defaultDepartmentId);

                // Attaching a tag is sent uncached, like the create and delete calls.
                return client.Execute<DepartmentsTagsAddResponseContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for create on the department tags ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<DepartmentsTagsAddResponseContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }

        /// <summary>
        /// Removes a tag by tagId; the result is typed as the shared base response content rather
        /// than a call-specific type.
        /// </summary>
        public RestResponse<BasePelnoLorResponceContent> DeleteTag(int tagId)
        {
            var config = LoginClient.Config;
            using var client = CreateClient(config, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForDeleteDepartmentsTags,
                    Method = Method.Get
                }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId)
                .AddParameterIfNotNull(TagIdQueryParam, tagId);
                // Uncached, so a repeated delete for the same tagId sends a new request each time.
                return client.Execute<BasePelnoLorResponceContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for create on the department tags ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<BasePelnoLorResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
        
        /// <summary>
        /// Removes a tag category by categoryId within the configured department, using the same
        /// uncached pattern as DeleteTag.
        /// </summary>
        public RestResponse<BasePelnoLorResponceContent> DeleteTagsCategory(int categoryId)
        {
            var config = LoginClient.Config;
            using var client = CreateClient(config, LoginClient);
            try
            {
                var restRequest = new RestRequest
                {
                    Resource = UriPathForDeleteDepartmentsTagsCategory,
                    Method = Method.Get
                }.AddParameterIfNotNull(StoreDepartmentIdKey, config.StoreDepartmentId)
                .AddParameterIfNotNull(CategoryIdQueryParam, categoryId);
                return client.Execute<BasePelnoLorResponceContent>(
                    restRequest,
                    Logger);
            }
            catch (Exception exception)
            {
                Logger.Error(exception, "The request for create on the department tags ended with an error: {ErrorMessage}", exception.Message);
                return new RestResponse<BasePelnoLorResponceContent>
                {
                    ErrorException = exception,
                    ErrorMessage = exception.Message
                };
            }
        }
    }
}

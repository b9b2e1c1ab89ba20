/*
 * Wraps the backend's HTTP calls for license parsing and checks, install scripts, MSI package URLs
 * and device-registration limits, and adds a separate health check. Every method except the health
 * check sends its request through the private CallAPI helper. CallAPI serializes an optional JSON
 * body, records each call as an Application Insights dependency operation, and turns every failure
 * into a null result. Each public method then reads the trimmed response text in its own way: as a
 * JSON string, plain boolean text, a JSON object, or raw script text. The endpoint URLs come from
 * static Constants.API fields, and ApiUrlService.ApplyCloudflareUrls can replace the short-running
 * and login bases at runtime.
 */
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using ObdaVio.Infrastructure.Model;
using ObdaVio.Infrastructure.Model.ValidateDeviceRegistration;
using System.Text.Json;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using Microsoft.ApplicationInsights.Extensibility;

namespace ObdaVio.Infrastructure.Api
{
    public class SellaviaApi : ISellaviaApi
    {
        /// <summary>
        /// Shared by every method to report exceptions, warning traces and dependency operations.
        /// </summary>
        private readonly TelemetryClient _telemetryClient;

        public SellaviaApi(TelemetryClient telemetryClient)
        {
            _telemetryClient = telemetryClient;
        }


        /// <summary>
        /// Uses its own short-lived client with a 10-second timeout instead of CallAPI, so no
        /// dependency operation is recorded. Any exception, including the one
        /// EnsureSuccessStatusCode throws for a non-2xx reply, is logged and turns into false.
        /// </summary>
        public async Task<bool> CheckIfSellaviaTechDomainIsAvailable()
        {
            try
            {
                using var client = new HttpClient
                {
                    Timeout = TimeSpan.FromSeconds(10)
                };

                // The path is appended to whatever base URL is current, which may be the
                // region-specific value set by ApplyCloudflareUrls.
                var healthResponse = await client.GetAsync(Constants.API.SellaviaShortRunningApiUrl + "/_health");

                // Ensure it's a 2xx response (OK)
                healthResponse.EnsureSuccessStatusCode();
                // At this point, the server is reachable and responded successfully to the HTTPS request.

                return true;
            }
            catch (Exception ex)
            {
                _telemetryClient.TrackException(ex);
            }


            return false;
        }

        public async Task<string?> ParseInstallerNameLicenseAsync(string exeNameEncryptedLicense, string installerExeName)
        {
            var content = await CallAPI(Constants.API.ParseInstallerNameLicenseKeyUrl,
                new ParseInstallerNameLicenseRequest
                {
                    ExeNameEncryptedLicense = exeNameEncryptedLicense,
                    InstallerExeName = installerExeName,
                }, HttpMethod.Post, AppJsonContext.Default.ParseInstallerNameLicenseRequest);

            // Covers both a failed call, where CallAPI returns null, and a successful call with a
            // blank body.
            if (string.IsNullOrWhiteSpace(content))
            {
                _telemetryClient.TrackTrace("Failed to get license. exeNameEncryptedLicense: " + exeNameEncryptedLicense,
                    SeverityLevel.Warning);
                return null;
            }

            // The body is expected to be a JSON string literal, so a reply of "\"abc\"" becomes
            // abc with the quotes and escapes removed.
            var parsedLicense = JsonSerializer.Deserialize(content, AppJsonContext.Default.String);
            return parsedLicense;
        }

        public async Task<bool> VerifyLicenseAsync(string licenseId,
            string installerExeName)
        {

            var content = await CallAPI(Constants.API.LicenseVerificationApiUrl,
                new CheckLicenseIdRequest(licenseId, installerExeName),
                HttpMethod.Post, AppJsonContext.Default.CheckLicenseIdRequest);
            // Expects plain text rather than JSON. bool.TryParse accepts "true" or "false" in any
            // letter case, and the trimming in CallAPI strips surrounding whitespace.
            if (!string.IsNullOrWhiteSpace(content))
            {
                var r = bool.TryParse(content, out var parsedResult);
                // Only an explicit "false" is logged as an invalid license. Unparseable text such
                // as "yes" also returns false, because parsedResult defaults to false, but it
                // leaves no trace.
                if (r && !parsedResult)
                {
                    _telemetryClient.TrackTrace($"Invalid license id {licenseId}", SeverityLevel.Warning);
                }


                return parsedResult;
            }

            return false;
        }

        public async Task<string?> GetWindowsRmmInstallScriptAsync(string licenseId)
        {
            return await CallAPI(Constants.API.WindowsRmmInstallScriptApiUrl,
                new GetWindowsRmmDownloadScript(licenseId),
                HttpMethod.Post, AppJsonContext.Default.GetWindowsRmmDownloadScript);
        }

        public async Task<GetMsiPackageUrlsResponse?> GetMsiPackageUrlsAsync()
        {
            // Passing an empty body with null type info skips the body check in CallAPI, so the
            // GET is sent without content.
            var content = await CallAPI(Constants.API.MsiPackageUrls,
                "", HttpMethod.Get,null);
            if (!string.IsNullOrWhiteSpace(content))
            {
                // Custom JSON options for case-insensitive property matching
                var jsonOptions = new JsonSerializerOptions
                {
                    PropertyNameCaseInsensitive = true
                };
                // A context is built per call with case-insensitive options so that, for example,
                // a "packageUrls" key can bind to a PackageUrls property.
                var context = new AppJsonContext(jsonOptions);
                return JsonSerializer.Deserialize(content, context.GetMsiPackageUrlsResponse);
            }

            return null;
        }

        public async Task<string?> GetCleanUninstallScriptAsync()
        {
            return await CallAPI(Constants.API.GetCleanUninstallScriptUrl,
                "", HttpMethod.Get,null);
        }

        public async Task<string?> GetCompatibilityCheckListScriptAsync()
        {
            return await CallAPI(Constants.API.GetCompatibilityCheckListScriptUrl,
                "", HttpMethod.Get,null);
        }

        /// <summary>
        /// Never returns null: a blank reply and an unparseable reply each map to a false response
        /// with a different message, which keeps the two failure causes distinct for callers.
        /// </summary>
        public async Task<ValidateDeviceRegistrationResponse> ValidateDeviceRegistrationLimit(
            string licenseId)
        {
            var content = await CallAPI(Constants.API.DeviceRegistrationLimitApiUrl,
                new ValidateDeviceRegistrationRequest
                {
                    LicenseKey = licenseId
                }, HttpMethod.Post, AppJsonContext.Default.ValidateDeviceRegistrationRequest);

            if (string.IsNullOrWhiteSpace(content))
            {
                _telemetryClient.TrackTrace("Failed while calling Device registration validation api",
                    SeverityLevel.Warning);
                return new ValidateDeviceRegistrationResponse(false, "Device registration validation failed.");
            }

            var jsonOptions = new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            };
            var context = new AppJsonContext(jsonOptions);
            ValidateDeviceRegistrationResponse? data =
                JsonSerializer.Deserialize(content, context.ValidateDeviceRegistrationResponse);

            // Deserialize yields null when the body is the JSON literal null, which lands here.
            return data ?? new ValidateDeviceRegistrationResponse(false, "Unable to parse validation response.");;
        }

        /// <summary>
        /// CallerMemberName names the dependency operation after the public method, for example
        /// "VerifyLicenseAsync", so telemetry shows which endpoint ran. The result is the trimmed
        /// body, or null on any failure.
        /// </summary>
        private async Task<string?> CallAPI<RequestType>(string apiUrl, RequestType? requestBody, HttpMethod httpMethod, System.Text.Json.Serialization.Metadata.JsonTypeInfo<RequestType>? requestTypeJsonTypeInfo, [CallerMemberName] string callerName = "")
        {
            using var operation = _telemetryClient.StartOperation<DependencyTelemetry>(callerName);
            try
            {
                // A new client is created per request, with no timeout set here.
                using var client = new HttpClient();

                client.DefaultRequestHeaders.Accept.Clear();
                client.DefaultRequestHeaders.Accept.Add(
                    new MediaTypeWithQualityHeaderValue("application/json"));

                var request = new HttpRequestMessage(httpMethod, apiUrl);

                // A body is attached only when both the value and its source-generated type info
                // are supplied.
                if (requestBody != null && requestTypeJsonTypeInfo != null)
                {
                    request.Content = new StringContent(
                        JsonSerializer.Serialize(requestBody, requestTypeJsonTypeInfo),
                        Encoding.UTF8,
                        "application/json");
                }

                HttpResponseMessage response = await client.SendAsync(request);

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();

                    if (responseContent is not null)
                    {
                        operation.Telemetry.Success = true;
                        // Trimming lets plain-text parsing such as bool.TryParse succeed on
                        // replies like "true\n".
                        return responseContent.Trim();
                    }

                    operation.Telemetry.Success = false;
                    _telemetryClient.TrackTrace("Null api response received",
                        SeverityLevel.Warning);
                    return null;
                }

                // Thrown only so the shared catch marks the operation as failed and records the
                // status code in the logged exception.
                throw new HttpRequestException($"Response error: {response.StatusCode}");
            }
            catch (Exception ex)
            {
                operation.Telemetry.Success = false;
                _telemetryClient.TrackException(ex);
            }
            finally
            {
                // Ends the operation on every path, whether the call returns, fails or throws.
                _telemetryClient.StopOperation(operation);
            }

            return null;
        }
    }
}

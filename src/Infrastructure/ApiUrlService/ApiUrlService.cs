/*
 * Resolves the process's API base URLs and region at startup. It prefers the short license key it
 * is given and falls back to the license key stored in the registry. The config file service
 * either returns saved URLs or runs a delegate that POSTs the keys to a Cloudflare worker,
 * validates the reply and writes the region to the registry. The resulting URLs are then copied
 * into static Constants values that SellaviaApi reads. Failures never escape: they come back as a
 * false flag with an optional message.
 */
using System.Text;
using System.Text.Json;
using ObdaVio.Infrastructure.ConfigFileService;
using ObdaVio.Infrastructure.Helper;
using ObdaVio.Infrastructure.Model;
using Microsoft.Extensions.Logging;

namespace ObdaVio.Infrastructure.ApiUrlService;

public class ApiUrlService : IApiUrlService
{
    private readonly ILogger<ApiUrlService> _logger;
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly IConfigFileService _configFileService;
    private const string LogPrefix = "ApiUrlService=> ";
    /// <summary>
    /// Name of the client requested from the factory for the worker call.
    /// </summary>
    private const string HttpClientName = "ApiUrlService";

    public ApiUrlService(
        IHttpClientFactory clientFactory,
        IConfigFileService configFileService,
        ILogger<ApiUrlService> logger)
    {
        _configFileService = configFileService;
        _httpClientFactory = clientFactory;
        _logger = logger;
    }

    /// <summary>
    /// The error message is the worker's own message only when the worker returned a non-success
    /// status. Exceptions and invalid replies produce a false result with a null message.
    /// </summary>
    public async Task<(bool isSuccess, string? errorMessage)> InitializeApiUrlsAsync(string shortLicenseKey, CancellationToken cancellationToken)
    {
        _logger.LogDebug("ApiUrlService=> Initializing API URLs.");

        // Stays null whenever a short key is given, so the request then carries the short key
        // alone. The registry key is only looked up when the short key is null or empty.
        string? licenseKey = null;
        if (string.IsNullOrEmpty(shortLicenseKey))
        {
            _logger.LogError("ApiUrlService=> Short license key not found in arguments.");
            licenseKey = RegistryHelper.GetLicenseKey();
            if (string.IsNullOrEmpty(licenseKey))
            {
                _logger.LogError("ApiUrlService=> License key not found in registry.");
                return (false, "License key not found in system.");
            }
        }

        try
        {
            // Captured by the delegate and set only if the delegate actually runs. It stays null
            // if no fetch happens.
            string? fetchError = null;
            var apiUrls = await _configFileService.GetOrCreateAsync(async () =>
            {
                var (urls, error) = await FetchApiUrlsFromCloudflareAsync(shortLicenseKey, licenseKey, cancellationToken);
                fetchError = error;
                return urls;
            }, cancellationToken);

            if (apiUrls is null)
            {
                return (false, fetchError);
            }

            // This overwrites the process-wide static URLs, so later SellaviaApi calls go to the
            // region returned here.
            ApplyCloudflareUrls(apiUrls);

            _logger.LogDebug("ApiUrlService=> API URLs loaded successfully.");
            return (true, null);
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ApiUrlService=> Exception occurred while fetching API URLs.");
            return (false, null);
        }
    }

    /// <summary>
    /// Returns the URLs with a null message on success, null with the parsed message on a
    /// non-success status, and null with a null message for every other failure.
    /// </summary>
    private async Task<(CloudflareFunctionApiUrlResponse? urls, string? errorMessage)> FetchApiUrlsFromCloudflareAsync(
        string shortLicenseKey,
        string? licenseKey,
        CancellationToken cancellationToken)
    {
        _logger.LogDebug("ApiUrlService=> Fetching API URLs from Cloudflare.");

        try
        {
            var requestBody = new CloudflareFunctionApiUrlRequest { ShortLicenseKey = shortLicenseKey, LicenseKey = licenseKey };

            var requestJson = JsonSerializer.Serialize(requestBody);

            using var content = new StringContent(requestJson, Encoding.UTF8, "application/json");
            using var httpClient = _httpClientFactory.CreateClient(HttpClientName);
            // Cancellation raises an exception that the catch below turns into (null, null).
            using var response = await httpClient.PostAsync(Constants.Cloudflare.CloudflareWorkerUrl, content, cancellationToken);

            if (!response.IsSuccessStatusCode)
            {
                var errorResponse = await response.Content.ReadAsStringAsync(cancellationToken);
                var errorMessage = ParseErrorResponse(errorResponse);
                _logger.LogError($"{LogPrefix}API fetch failed with status {response.StatusCode}: {errorMessage}");
                return (null, errorMessage);
            }

            var responseContent = await response.Content.ReadAsStringAsync(cancellationToken);

            if (string.IsNullOrWhiteSpace(responseContent))
            {
                _logger.LogError("ApiUrlService=> Empty response received from API.");
                return (null, null);
            }

            // The raw response is logged only on machines whose name contains "devworkstation", in
            // any letter case.
            if (Environment.MachineName.Contains("devworkstation", StringComparison.OrdinalIgnoreCase))
            {
                _logger.LogInformation("ApiUrlService=>  Api URL response: " + responseContent);
            }

            var apiUrls = JsonSerializer.Deserialize<CloudflareFunctionApiUrlResponse>(responseContent, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });

            // Only a response that passes this check is dereferenced and saved. A body that
            // deserializes to null is rejected here before any Region access.
            if (!ApiUrlHelper.HasRequiredConfig(apiUrls))
            {
                _logger.LogError("ApiUrlService=> Doesn't contain all required API URLs.");
                return (null, null);
            }

            // Runs inside the fetch delegate, so the registry is updated only when the URLs are
            // freshly fetched, not when saved URLs are returned.
            SaveRegionInfoInRegistry(apiUrls.Region, apiUrls.RegionId);

            return (apiUrls, null);
        }
        catch (Exception e)
        {
            _logger.LogError(e, "ApiUrlService=> Exception occurred while fetching API URLs.");
            return (null, null);
        }
    }

    private void SaveRegionInfoInRegistry(string? region, string? regionId)
    {
        _logger.LogDebug("ApiUrlService=> Saving Region info in registry");
        RegistryHelper.SetRegionKey(region);
        RegistryHelper.SetRegionIdKey(regionId);
    }

    /// <summary>
    /// A blank body or JSON with no error field gives "Unknown error". Non-JSON text gives "Failed
    /// to parse error response". For example, {"error":"Invalid key"} returns "Invalid key".
    /// </summary>
    private string ParseErrorResponse(string responseContent)
    {
        if (string.IsNullOrEmpty(responseContent))
        {
            return "Unknown error";
        }
        
        try
        {
            var errorResponse = JsonSerializer.Deserialize<CloudflareFunctionErrorResponse>(responseContent, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
            
            return errorResponse?.Error ?? "Unknown error";
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "ApiUrlService=> Failed to parse error response.");
            return "Failed to parse error response";
        }
    }

    /// <summary>
    /// Public and static so saved or freshly fetched URLs can be applied without an instance.
    /// Overwrites the login and short-running bases plus both region values for the whole process.
    /// </summary>
    public static void ApplyCloudflareUrls(CloudflareFunctionApiUrlResponse apiUrls)
    {
        Constants.API.SellaviaLoginApiUrl = apiUrls.LoginApiUrl;
        Constants.API.SellaviaShortRunningApiUrl = apiUrls.ShortRunningApiUrl;
        Constants.RegionInfo.Region = apiUrls.Region;
        Constants.RegionInfo.RegionId = apiUrls.RegionId;
    }
}

/*
 * Decides whether an API URL response is usable: it must be non-null, and its login URL,
 * short-running URL, region and region id must all be non-blank.
 */
using ObdaVio.Infrastructure.Model;

namespace ObdaVio.Infrastructure.Helper;

public static class ApiUrlHelper
{
    public static bool HasRequiredConfig(CloudflareFunctionApiUrlResponse? apiUrls)
    {
        return apiUrls != null &&
               !string.IsNullOrWhiteSpace(apiUrls.LoginApiUrl) &&
               !string.IsNullOrWhiteSpace(apiUrls.ShortRunningApiUrl) &&
               !string.IsNullOrWhiteSpace(apiUrls.Region) &&
               !string.IsNullOrWhiteSpace(apiUrls.RegionId);
    }
}

namespace ObdaVio.Infrastructure.Model;

/// <summary>
/// The request to get the API URLs from the Cloudflare function
/// </summary>
public class CloudflareFunctionApiUrlRequest
{
    /// <summary>
    /// The license key to use, can be null if the short key is set
    /// </summary>
    public string? LicenseKey { get; set; }

    /// <summary>
    /// The short license key to use, can be null if the license key is set
    /// </summary>
    public string? ShortLicenseKey { get; set; }
}

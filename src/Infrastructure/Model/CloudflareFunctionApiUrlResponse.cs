namespace ObdaVio.Infrastructure.Model;

/// <summary>
/// Represents the response containing the Sellavia API URLs from the Cloudflare function.
/// </summary>
/// <remarks>This class encapsulates the API endpoint addresses provided by the Sellavia backend when authenticating
/// with a license key.</remarks>
public class CloudflareFunctionApiUrlResponse
{
    /// <summary>
    /// The login API URL
    /// </summary>
    public string? LoginApiUrl { get; set; }

    /// <summary>
    /// The version API URL
    /// </summary>
    public string? VersionApiUrl { get; set; }

    /// <summary>
    /// The short running API URL
    /// </summary>
    public string? ShortRunningApiUrl { get; set; }

    /// <summary>
    /// The long running API URL
    /// </summary>
    public string? LongRunningApiUrl { get; set; }

    /// <summary>
    /// The catalog API URL
    /// </summary>
    public string? CatalogApiUrl { get; set; }

    /// <summary>
    /// The blob base path
    /// </summary>
    public string? BlobBasePath { get; set; }

    /// <summary>
    /// The files blob base path
    /// </summary>
    public string? FilesBlobBasePath { get; set; }

    /// <summary>
    /// The table storage base path
    /// </summary>
    public string? TableStorageBasePath { get; set; }

    /// <summary>
    /// The backend channel API URL
    /// </summary>
    public string? BackendChannelApiUrl { get; set; }

    /// <summary>
    /// The device chat API URL
    /// </summary>
    public string? DeviceChatApiUrl { get; set; }

    /// <summary>
    /// The web chat API URL
    /// </summary>
    public string? WebChatApiUrl { get; set; }

    /// <summary>
    /// The region
    /// </summary>
    public string? Region { get; set; }

    /// <summary>
    /// The region id
    /// </summary>
    public string? RegionId { get; set; }
}

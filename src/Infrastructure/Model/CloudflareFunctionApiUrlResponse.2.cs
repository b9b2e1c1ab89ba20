/*
 * Response payload holding the set of endpoint URLs, storage base paths and region details that
 * one lookup returns. Every member is a settable string with no default, so any value the response
 * leaves out stays null.
 */
namespace ObdaVio.Infrastructure.Model;

//Cloudflare
public class CloudflareFunctionApiUrlResponse
{
    public string LoginApiUrl { get; set; }
    public string VersionApiUrl { get; set; }
    public string ShortRunningApiUrl { get; set; }
    public string LongRunningApiUrl { get; set; }
    public string CatalogApiUrl { get; set; }
    public string BlobBasePath { get; set; }
    public string FilesBlobBasePath { get; set; }
    public string TableStorageBasePath { get; set; }
    public string BackendChannelApiUrl { get; set; }
    public string BackendChannelApiUrlOld { get; set; }
    public string DeviceChatApiUrl { get; set; }
    public string WebChatApiUrl { get; set; }
    public string Region { get; set; }
    /// <summary>
    /// RegionId of the RMM server
    /// </summary>
    public string RegionId { get; set; }
}

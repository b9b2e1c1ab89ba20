/*
 * Request payload carrying a full license key and a short form of it.
 */
namespace ObdaVio.Infrastructure.Model;

public class CloudflareFunctionApiUrlRequest
{
    public string LicenseKey { get; set; }
    public string ShortLicenseKey { get; set; }
}

/*
 * Response holding two optional MSI package download URLs, either of which may be null.
 */
using System.Text.Json.Serialization;

namespace ObdaVio.Infrastructure.Model
{
    public class GetMsiPackageUrlsResponse
    {
        public string? RMMMsiURL { get; set; }
        public string? RMMInstallerMsiURL { get; set; }
    }
}

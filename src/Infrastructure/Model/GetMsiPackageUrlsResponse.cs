/*
 * Holds two MSI package download URLs, each nullable and so worth checking before use.
 */
namespace ObdaVio.Infrastructure.Model;

public class GetMsiPackageUrlsResponse
{
    public string? RMMMsiURL { get; set; }
    /// <summary>
    /// The URL for the installer MSI
    /// </summary>
    public string? RMMInstallerMsiURL { get; set; }
}

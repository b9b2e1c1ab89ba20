namespace ObdaVio.Infrastructure.Model;

/// <summary>
/// Contains the URL of the MSI packages
/// </summary>
public class GetMsiPackageUrlsResponse
{
    public string RMMMsiURL { get; set; }

    public string RMMInstallerMsiURL { get; set; }
}

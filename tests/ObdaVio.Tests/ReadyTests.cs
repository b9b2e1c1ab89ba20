using Microsoft.Extensions.DependencyInjection;
using ObdaVio.Forms;
using ObdaVio.Infrastructure;

namespace ObdaVio.Tests;

public class ReadyTests : IDisposable
{
    /// <summary>
    /// xUnit creates and disposes an instance for each test, so the registry value is removed after
    /// every test.
    /// </summary>
    public void Dispose() => Setup.SetRegistryLicenseKey(null);

    [Fact]
    public async Task GettingReadyAppliesTheRegionsAddressesAndThenReadsThemFromTheCache()
    {
        Setup.ClearCache();
        Setup.SetRegistryLicenseKey("LIC-R4T9X-0002"); // the test host's name holds no short key
        using var services = Setup.BuildServices();
        using var form = services.GetRequiredService<InstallForm>();

        Assert.True(await form.InitializeApiUrlsAsync());
        Assert.Equal(Setup.ServicesUrl + "/api", Constants.API.SellaviaShortRunningApiUrl);
        Assert.Equal("euw", Constants.RegionInfo.Region);

        // Clearing the region means that the value checked after the second call can only come
        // from the cache.
        Constants.RegionInfo.Region = null;
        using (Setup.ServicesAt(Setup.DeadServicesUrl)) // a lookup would fail now
            Assert.True(await form.InitializeApiUrlsAsync());
        Assert.Equal("euw", Constants.RegionInfo.Region);
    }

    [Theory]
    [InlineData("LIC-UNKNOWN", null, "Error: No license found for LIC-UNKNOWN.")]
    [InlineData(null, null, "Error: License key not found in system.")]
    [InlineData("LIC-K7Q2M-0001", Setup.DeadServicesUrl,
        "Error: Failed to connect to the service. Please check your network connection and try again.")]
    public async Task GettingReadyShowsWhyItFailed(string? registryLicenseKey, string? servicesUrl, string message)
    {
        Setup.ClearCache();
        Setup.SetRegistryLicenseKey(registryLicenseKey);
        using var services = Setup.BuildServices();
        using var form = services.GetRequiredService<InstallForm>();

        using (Setup.ServicesAt(servicesUrl ?? Setup.ServicesUrl))
            Assert.False(await form.InitializeApiUrlsAsync());
        // The label is searched for by name through all nested controls.
        Assert.Equal(message, form.Controls.Find("lblMessage", true)[0].Text);
    }
}

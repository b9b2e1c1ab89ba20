using System.Diagnostics;
using Microsoft.Extensions.DependencyInjection;
using ObdaVio.Infrastructure.Api;

namespace ObdaVio.Tests;

public class LicenceTests
{
    [Fact]
    public void TheLicenceIdComesFromTheInstallersName()
    {
        // Without a cache file, Probe has to look the region up instead of reading stored
        // addresses.
        Setup.ClearCache();
        var folder = AppDomain.CurrentDomain.BaseDirectory;
        // The "(1)" after the braces must not change the key; the expected output still shows
        // K7Q2M.
        var installer = Path.Combine(folder, "Sellavia {K7Q2M}(1).exe");
        File.Copy(Path.Combine(folder, "ObdaVio.Tests.exe"), installer, true);

        using var probe = Process.Start(new ProcessStartInfo("mono", $"\"{installer}\"")
        {
            RedirectStandardOutput = true,
            UseShellExecute = false
        })!;
        // Reading all output before WaitForExit keeps a full output pipe from blocking the child.
        var output = probe.StandardOutput.ReadToEnd();
        probe.WaitForExit();

        Assert.Equal("K7Q2M LIC-K7Q2M-0001", output.Trim());
    }

    [Fact]
    public async Task TheLicenceServersChecksRefuse()
    {
        using var services = await Setup.ReadyServicesAsync();
        var api = services.GetRequiredService<ISellaviaApi>();

        Assert.False(await api.VerifyLicenseAsync("LIC-K7Q2M-0001", "Sellavia {K7Q2M}.exe"));
        Assert.False((await api.ValidateDeviceRegistrationLimit("LIC-K7Q2M-0001"))!.IsSuccess);
    }

    [Fact]
    public async Task TheCompatibilityCheckScriptIsFetched()
    {
        using var services = Setup.BuildServices();

        var script = await services.GetRequiredService<ISellaviaApi>().GetCompatibilityCheckListScriptAsync();

        Assert.Contains("$PSVersionTable", script);
    }
}

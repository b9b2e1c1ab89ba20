using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using ObdaVio.Forms;

namespace ObdaVio.Tests;

/// <summary>
/// Started by LicenceTests under an installer's name (the setup reads the short key from the name
/// of the running program): prints the short key that InstallForm reads and the licence id that it
/// gets for it.
/// </summary>
internal static class Probe
{
    private static void Main()
    {
        using var services = Setup.BuildServices();
        using var form = services.GetRequiredService<InstallForm>();

        form.InitializeApiUrlsAsync().GetAwaiter().GetResult();
        var getLicenseKey = typeof(InstallForm).GetMethod("GetLicenseKey", BindingFlags.NonPublic | BindingFlags.Instance)!;
        var licenceId = ((ValueTask<string>)getLicenseKey.Invoke(form, new object[] { false })!).AsTask().GetAwaiter().GetResult();

        Console.WriteLine($"{form.GetShortLicenseKey()} {licenceId}");
    }
}

using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using ObdaVio.Forms;
using ObdaVio.Infrastructure.ApiUrlService;
using ObdaVio.Infrastructure.Path;

// The setup keeps its state in statics, the registry and one cache file, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ObdaVio.Tests;

/// <summary>
/// The setup's own service container, filled by Program.ConfigureServices, and the machine state
/// that the tests set: the stand-in's address (SELLAVIA_SERVICES_URL, set by tests/run), the
/// cached service addresses and the licence key in the registry.
/// </summary>
internal static class Setup
{
    public const string DeadServicesUrl = "http://127.0.0.1:9";
    public static readonly string ServicesUrl = Environment.GetEnvironmentVariable("SELLAVIA_SERVICES_URL")!;

    public static ServiceProvider BuildServices()
    {
        // No message loop runs in the tests, so the forms must leave awaits on the thread pool.
        WindowsFormsSynchronizationContext.AutoInstall = false;
        var services = new ServiceCollection();
        typeof(InstallForm).Assembly.GetType("ObdaVio.Program")!
            .GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { services });
        return services.BuildServiceProvider();
    }

    /// <summary>The container after getting ready for the short key K7Q2M, as the window does.</summary>
    public static async Task<ServiceProvider> ReadyServicesAsync()
    {
        var services = BuildServices();
        Assert.True((await services.GetRequiredService<IApiUrlService>().InitializeApiUrlsAsync("K7Q2M", default)).isSuccess);
        return services;
    }

    /// <summary>A process that Process.GetProcessesByName finds under the given name.</summary>
    public static Process StartProcessNamed(string name)
    {
        var program = Path.Combine(Path.GetTempPath(), name);
        File.Copy("/bin/sleep", program, true);
        return Process.Start(program, "60");
    }

    /// <summary>A cmd.exe on PATH for Linux: runs the text after /c in sh.</summary>
    public static void PutCmdOnPath()
    {
        var folder = Path.Combine(Path.GetTempPath(), "cmd");
        var cmd = Path.Combine(folder, "cmd.exe");
        Directory.CreateDirectory(folder);
        File.WriteAllText(cmd, "#!/bin/sh\nshift\nexec sh -c \"$*\"\n");
        Process.Start("chmod", $"+x {cmd}").WaitForExit();
        var path = Environment.GetEnvironmentVariable("PATH")!;
        if (!path.StartsWith(folder))
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
    }

    public static void ClearCache() => File.Delete(new PathService().ConfigFilePath);

    public static void SetRegistryLicenseKey(string? licenseKey)
    {
        using var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Sellavia");
        if (licenseKey is null)
            key.DeleteValue("LicenseKey", false);
        else
            key.SetValue("LicenseKey", licenseKey);
    }

    /// <summary>Points the setup's fixed service addresses at another place until disposed.</summary>
    public static IDisposable ServicesAt(string url)
    {
        Environment.SetEnvironmentVariable("SELLAVIA_SERVICES_URL", url);
        return new Restore();
    }

    private sealed class Restore : IDisposable
    {
        public void Dispose() => Environment.SetEnvironmentVariable("SELLAVIA_SERVICES_URL", ServicesUrl);
    }
}

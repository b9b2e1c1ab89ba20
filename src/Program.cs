/*
 * Entry point that makes the setup tool run elevated and then shows its install window. Main
 * applies the Windows Forms settings, then checks whether the process token is in the
 * Administrators role. If it is not, Main relaunches the same executable through the shell's runas
 * verb and exits, so all later work happens in the elevated copy. In the elevated copy,
 * ConfigureServices fills a service collection with Application Insights logging, a named
 * HttpClient, the infrastructure singletons and a TelemetryClient. The built provider is stored in
 * the static ServiceProvider, and InstallForm is resolved from it and run until closed.
 */
using System.Diagnostics;
using System.Security.Principal;
using ObdaVio.Forms;
using ObdaVio.Infrastructure.ConfigFileService;
using Microsoft.ApplicationInsights.Channel;
using Microsoft.ApplicationInsights.Extensibility;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.ApplicationInsights;

namespace ObdaVio;

internal static class Program
{
    /// <summary>
    /// The logging provider is given this same instance as its channel, so any code holding it
    /// reaches the buffered log telemetry.
    /// </summary>
    public static InMemoryChannel AppInsightTelemetryChannel { get; set; } = new InMemoryChannel();
    /// <summary>
    /// Stays null until Main builds the container, and it is never set in the non-elevated path.
    /// </summary>
    public static IServiceProvider ServiceProvider { get; private set; } = null!;

    [STAThread]
    static void Main()
    {
        // Runs before the elevation check, so these settings are applied ahead of any form being
        // created.
        ApplicationConfiguration.Initialize();

        // Check if running with elevated privileges
        if (IsAdministrator())
        {
            var services = new ServiceCollection();
            ConfigureServices(services);

            ServiceProvider = services.BuildServiceProvider();
            // Application.Run blocks until the form closes; InstallForm is transient, while the
            // services it depends on are mostly singletons shared for the process lifetime.
            Application.Run(ServiceProvider.GetRequiredService<InstallForm>());
            // The form flushes the TelemetryClient's channel as it closes; this is the logger's.
            AppInsightTelemetryChannel.Flush();
        }
        else
        {
            // Restart the application with admin privileges
            RestartApplicationAsAdministrator();
        }
    }


    private static void ConfigureServices(ServiceCollection services)
    {
        // Logging
        services.AddLogging(builder =>
        {
            // The first lambda configures the TelemetryConfiguration used by the logger; the empty
            // second lambda leaves the logger options at their defaults.
            builder.AddApplicationInsights(
                t =>
                {
                    t.ConnectionString = Infrastructure.Constants.ApplicationInsights.ConnectionString;
                    t.TelemetryInitializers.Add(new Infrastructure.TelemetryInitializer.CustomTelemetryInitializer());
                    t.TelemetryChannel = AppInsightTelemetryChannel;
                },
                o =>
                {
                });
            // At this minimum level, LogDebug calls from loggers built by this container are
            // dropped, and only Information and above is sent.
            builder.SetMinimumLevel(LogLevel.Information);
        });

        // Infrastructure HttpClient
        services.AddHttpClient("ApiUrlService");

        // Application-specific services
        services.AddSingleton<IConfigFileService, ConfigFileService>();
        // Transient, so every resolution creates a new instance; the named HttpClient above is
        // obtained through IHttpClientFactory under the name "ApiUrlService".
        services.AddTransient<Infrastructure.ApiUrlService.IApiUrlService, Infrastructure.ApiUrlService.ApiUrlService>();

        services.AddSingleton<Infrastructure.PS.IPowerShellExecutor, Infrastructure.PS.PowerShellExecutor>();
        services.AddSingleton<Infrastructure.Api.ISellaviaApi, Infrastructure.Api.SellaviaApi>();
        services.AddSingleton<Infrastructure.Manager.IInstallManager, Infrastructure.Manager.InstallManager>();
        services.AddSingleton<Infrastructure.Manager.IProcessManager, Infrastructure.Manager.ProcessManager>();
        services.AddSingleton<Infrastructure.Manager.IWindowsAppCleanUpManager, Infrastructure.Manager.WindowsAppCleanUpManager>();
        services.AddSingleton<Infrastructure.Path.IPathService, Infrastructure.Path.PathService>();

        // InitializeTelemetryClient runs once, right here during registration, and that single
        // instance is registered as a singleton.
        services.AddSingleton(InitializeTelemetryClient());
        // Windows Forms
        services.AddTransient<InstallForm>();
    }

    private static Microsoft.ApplicationInsights.TelemetryClient InitializeTelemetryClient()
    {
        // The client gets its own InMemoryChannel, separate from the static one the logger uses,
        // so buffered items in one are not seen by the other.
        return new Microsoft.ApplicationInsights.TelemetryClient(new TelemetryConfiguration()
        {
            ConnectionString = Infrastructure.Constants.ApplicationInsights.ConnectionString,
            TelemetryInitializers = { new Infrastructure.TelemetryInitializer.CustomTelemetryInitializer() },
            TelemetryChannel = new InMemoryChannel()
        });
    }

    private static bool IsAdministrator()
    {
        var identity = WindowsIdentity.GetCurrent();
        var principal = new WindowsPrincipal(identity);
        // Under UAC this is true only for an elevated token; an administrator running unelevated
        // gets false and triggers the restart.
        return principal.IsInRole(WindowsBuiltInRole.Administrator);
    }

    private static void RestartApplicationAsAdministrator()
    {
        var currentProcess = Process.GetCurrentProcess();
        
        if (currentProcess != null)
        {
            var exePath = currentProcess.MainModule?.FileName;
            
            if (exePath != null)
            {
                // The runas verb needs UseShellExecute true and makes Windows show the elevation
                // prompt for the same executable.
                var startInfo = new ProcessStartInfo(exePath)
                {
                    Verb = "runas", // Run with admin privileges
                    UseShellExecute = true
                };

                try
                {
                    Process.Start(startInfo);
                }
                catch (System.ComponentModel.Win32Exception)
                {
                    // The elevation prompt was declined, so there is no elevated copy to run.
                }
                // Exits straight after starting the elevated copy without waiting for it, so only
                // that copy goes on to build services and show the form.
                Environment.Exit(0);
            }
        }
    }

    private static bool IsDevelopment()
    {
        return false;
    }
}

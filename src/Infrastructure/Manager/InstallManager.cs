/*
 * Runs install and clean-uninstall scripts fetched from the API through the PowerShell executor,
 * each under a ten-minute cancellation timeout. Each method returns a tuple whose flag marks
 * failure. Its message carries the script output on failure or an empty string on success. The
 * outcome is also sent to Application Insights as a trace at Error or Information level.
 */
using ObdaVio.Infrastructure.Api;
using ObdaVio.Infrastructure.PS;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Text.Json;

namespace ObdaVio.Infrastructure.Manager
{
    public class InstallManager: IInstallManager
    {
        private readonly TelemetryClient _telemetryClient;
        private readonly IPowerShellExecutor _powerShellExecutor;
        private readonly ISellaviaApi _sellaviaApi;

        public InstallManager(IPowerShellExecutor powerShellExecutor, TelemetryClient telemetryClient, ISellaviaApi sellaviaApi)
        {
            _powerShellExecutor = powerShellExecutor;
            _telemetryClient = telemetryClient;
            _sellaviaApi = sellaviaApi;
        }

        public async Task<(bool IsError, string? ReturnMessage)> InstallAsync(string licenseId)
        {
            // A null or blank body ends the install with an error before any script runs.
            string? scriptData = await _sellaviaApi.GetWindowsRmmInstallScriptAsync(licenseId);
            if (string.IsNullOrWhiteSpace(scriptData))
            {
                return (true, "Sellavia installation failed. Unable to get install script");
            }

            // The install body is a JSON string literal, so it is deserialized once to unescape it
            // into the script text; the clean-uninstall body is passed through raw.
            string script = JsonSerializer.Deserialize<string>(scriptData)!;
            // The token cancels the script run after ten minutes; disposing the source at the end
            // of the method releases its timer.
            using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(10));
            (string output, bool isError) = await _powerShellExecutor.ExecutePowershellFromFileAsync("InstallSellavia.ps1", script, cts.Token);

            _telemetryClient.TrackTrace($"Install {Constants.ApplicationInsights.Setup} status. isError: {isError}. Message: {output}",
                    isError ? SeverityLevel.Error : SeverityLevel.Information);
            
            if (isError)
            {
                return (true, "Sellavia installation failed " + output);                
            }

            // Success returns an empty message rather than null.
            return (false, "");
        }

        public async Task<(bool IsError, string? ReturnMessage)> CleanUninstallAsync()
        {
            // Get clean uninstall script from API
            string? scriptData = await _sellaviaApi.GetCleanUninstallScriptAsync();
            if (string.IsNullOrWhiteSpace(scriptData))
            {
                return (true, "Failed to get clean uninstall script");
            }

            using var cts = new CancellationTokenSource(TimeSpan.FromMinutes(10));
            (string output, bool isError) = await _powerShellExecutor.ExecutePowershellFromFileAsync("CleanUninstall.ps1", scriptData!, cts.Token);

            _telemetryClient.TrackTrace($"Clean Uninstall status. isError: {isError}. Message: {output}",
                    isError ? SeverityLevel.Error : SeverityLevel.Information);

            if (isError)
            {
                return (true, "Sellavia installation failed " + output);
            }
            return (false, "");
        }
    }
}

/*
 * Removes the product from a Windows machine in a fixed order. It stops and deletes every service
 * matching a name wildcard, kills the product processes, uninstalls the shell and installer
 * packages, then clears two scheduler flags in the registry. Packages are found and removed with
 * PowerShell's Get-Package and Uninstall-Package. Before a package is uninstalled, its MSI must
 * exist at a local path, and it is downloaded from an API-supplied URL when missing. The overall
 * result is true only when both package steps succeed or find nothing to remove.
 */
using ObdaVio.Infrastructure.Api;
using ObdaVio.Infrastructure.Helper;
using ObdaVio.Infrastructure.Path;
using ObdaVio.Infrastructure.PS;
using Microsoft.ApplicationInsights;
using Microsoft.ApplicationInsights.DataContracts;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace ObdaVio.Infrastructure.Manager
{
    public class WindowsAppCleanUpManager : IWindowsAppCleanUpManager
    {
        private readonly TelemetryClient _telemetryClient;
        private readonly IPowerShellExecutor _powerShellExecutor;
        private readonly IProcessManager _processManager;
        private readonly IPathService _pathService;
        private readonly ISellaviaApi _sellaviaApi;

        /// <summary>
        /// Compared exactly against the package name printed by Get-Package.
        /// </summary>
        private string INSTALLER_APP_NAME = "ObdaVio";
        private string Shell_APP_NAME = "SellaviaAgent";

        public WindowsAppCleanUpManager(TelemetryClient telemetryClient,
             IPowerShellExecutor powerShellExecutor,
             IProcessManager processManager,
             IPathService pathService,
             ISellaviaApi sellaviaApi)
        {
            _telemetryClient = telemetryClient;
            _powerShellExecutor = powerShellExecutor;
            _processManager = processManager;
            _pathService = pathService;
            _sellaviaApi = sellaviaApi;
        }

        public async Task<bool> UninstallSellaviaWindowsAppAsync()
        {
            // Failures in service removal are only traced and never returned, so they do not
            // affect the result.
            await UninstallSellaviaServicesAsync();
            _processManager.KillAllSellaviaProcesses();

            // Both package steps always run; their results are combined only at the end.
            bool isShellUninstalled = await UninstallShellWindowsAppAsync();
            bool isInstallerUninstalled = await UninstallInstallerWindowsAppAsync();
            RegistryHelper.RemoveInstallerSchedulerRunning();
            RegistryHelper.RemoveShellSchedulerRunning();

            // Example: shell not installed (true) and installer uninstall reporting an error
            // (false) gives false.
            return isInstallerUninstalled && isShellUninstalled;
        }

        private async Task<bool> UninstallInstallerWindowsAppAsync()
        {
            // An absent package counts as success, so a machine with nothing installed returns
            // true.
            if (!await CheckIfInstalledAsWindowsApp(INSTALLER_APP_NAME))
            {
                return true;
            }

            // If the MSI is neither on disk nor downloadable, no uninstall is attempted and false
            // is returned.
            if (!await ValidateInstallerMsi())
            {
                return false;
            }

            return await UninstallWindowsAppAsync(INSTALLER_APP_NAME);
        }

        private async Task<bool> UninstallShellWindowsAppAsync()
        {
            if(!await CheckIfInstalledAsWindowsApp(Shell_APP_NAME))
            {
                return true;
            }
            
            if(!await ValidateShellMsi())
            {
                return false;
            }

            return await UninstallWindowsAppAsync(Shell_APP_NAME);
        }
        
        private async Task UninstallSellaviaServicesAsync()
        {
            // Wrapping the names in @() and passing them as an argument rather than through the
            // pipeline keeps a single match serialized as a one-element JSON array, which the
            // string[] deserialization below relies on.
            string cmd = "ConvertTo-Json (@(Get-Service -Name '*Sellavia*' | Select-Object -ExpandProperty Name));";

            (string output, bool isError) = await _powerShellExecutor.ExecutePowershellAsync(cmd, 60, true);
            if (isError)
            {
                // A failed lookup is traced at Information level and skips service removal
                // entirely.
                _telemetryClient.TrackTrace("Failed to fetch installer service. " + output, SeverityLevel.Information);
                return;
            }

            if (!string.IsNullOrWhiteSpace(output))
            {
                string[]? gorleoServices = System.Text.Json.JsonSerializer.Deserialize<string[]>(output);
                if (gorleoServices != null && gorleoServices.Any())
                {
                    foreach (string service in gorleoServices)
                    {
                        // Embedded double quotes are stripped and the name is wrapped in quotes,
                        // so a name with spaces stays one argument to net and sc.
                        string quotedService = "\"" + service.Replace("\"", string.Empty) + "\"";
                        // The stop is issued before the delete; neither command's result is
                        // checked.
                        await _powerShellExecutor.ExecuteCmdAsync($"net stop {quotedService}", default);
                        await _powerShellExecutor.ExecuteCmdAsync($"sc delete {quotedService}", default);
                    }
                }
            }
        }

        private async Task<bool> CheckIfInstalledAsWindowsApp(string appName)
        {
            // With -ErrorAction Ignore, a missing package yields empty output instead of an error
            // record.
            string cmd = $"$package = Get-Package -Name '{appName}' -ErrorAction Ignore; $package.Name";
            (string output, bool isError) = await _powerShellExecutor.ExecutePowershellAsync(cmd, 10, true);

            output = string.IsNullOrWhiteSpace(output) ? string.Empty : output.Trim();
            _telemetryClient.TrackTrace($"Check is Installer installed as windows app. IsError: {isError}. Message: {output}", SeverityLevel.Information);

            // Installed only when the trimmed output equals the name exactly, using a
            // case-sensitive comparison.
            return output == appName;
        }

        private async Task<bool> UninstallWindowsAppAsync(string appName)
        {
            // -Force suppresses confirmation prompts so the command can run unattended.
            string cmd = $"Uninstall-Package -Name \"{appName}\" -Force -ErrorAction Ignore";

            using var cts = new CancellationTokenSource(TimeSpan.FromSeconds(60));
            (string output, bool isError) = await _powerShellExecutor.ExecutePowershellAsync(cmd, cts.Token, true);
            _telemetryClient.TrackTrace("Uninstall Installer result: " + output, isError ? SeverityLevel.Error : SeverityLevel.Information);
            // Only the executor's error flag decides success; the output text is not inspected.
            return !isError;
        }

        private async ValueTask<bool> ValidateInstallerMsi()
        {
            // An existing file is accepted without checking its contents.
            if (System.IO.File.Exists(_pathService.InstallerDownloadedMSIPath))
            {
                return true;
            }

            _telemetryClient.TrackTrace("Installer msi not found. Going to download instaler msi", SeverityLevel.Error);

            var packageUrls = await _sellaviaApi.GetMsiPackageUrlsAsync();
            if (packageUrls == null || string.IsNullOrWhiteSpace(packageUrls.RMMInstallerMsiURL))
            {
                _telemetryClient.TrackTrace("Failed to get installer msi package url", SeverityLevel.Error);
                return false;
            }

            // The default token means the download is bounded only by the HttpClient five-minute
            // timeout.
            return await DownloadBlobAsync(packageUrls.RMMInstallerMsiURL, _pathService.InstallerDownloadedMSIPath, default);
        }

        private async ValueTask<bool> ValidateShellMsi()
        {
            if (System.IO.File.Exists(_pathService.ShellDownloadedMSIPath))
            {
                return true;
            }

            _telemetryClient.TrackTrace("Shell msi not found. Going to download instaler msi", SeverityLevel.Error);

            var packageUrls = await _sellaviaApi.GetMsiPackageUrlsAsync();
            if (packageUrls == null || string.IsNullOrWhiteSpace(packageUrls.RMMMsiURL))
            {
                _telemetryClient.TrackTrace("Failed to get Shell msi package url", SeverityLevel.Error);
                return false;
            }

            return await DownloadBlobAsync(packageUrls.RMMMsiURL, _pathService.ShellDownloadedMSIPath, default);
        }

        private async Task<bool> DownloadBlobAsync(string downloadUrl, string downloadedFilePath, CancellationToken cancellationToken)
        {
            // Parent folders are created first because WriteAllBytesAsync does not create
            // directories.
            string parentDir = System.IO.Path.GetDirectoryName(downloadedFilePath);
            if (!System.IO.Directory.Exists(parentDir))
            {
                System.IO.Directory.CreateDirectory(parentDir);
            }

            bool isDownloaded = false;
            _telemetryClient.TrackTrace("Starting download. Url " + downloadUrl, SeverityLevel.Information);

            using (var client = new HttpClient())
            {
                try
                {
                    client.Timeout = TimeSpan.FromMinutes(5);
                    // The whole response body is buffered in memory before being written to disk.
                    HttpResponseMessage result = await client.GetAsync(downloadUrl);
                    // Non-success status codes throw here and are handled by the same catch as
                    // network errors and timeouts.
                    result.EnsureSuccessStatusCode();
                    var downloadBytes = await result.Content.ReadAsByteArrayAsync();

                    await System.IO.File.WriteAllBytesAsync(downloadedFilePath, downloadBytes);
                    _telemetryClient.TrackTrace("Downloaded complete. Url " + downloadUrl, SeverityLevel.Information);
                    isDownloaded = true;
                }
                catch (Exception ex)
                {
                    // Every failure is traced and leaves isDownloaded false, so the caller skips
                    // the uninstall.
                    _telemetryClient.TrackTrace("Download failed. Message:" + ex.Message + ". Url " + downloadUrl, SeverityLevel.Error);
                }
            }

            return isDownloaded;
        }
    }
}

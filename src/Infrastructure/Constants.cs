/*
 * Holds the fixed names and service addresses used across the setup. The API addresses are rebuilt
 * on every read from two settable base URLs, so reassigning a base changes the addresses derived
 * from it. The script addresses and the region-lookup address pass through ServiceUrl instead,
 * which reads the environment variable again on each access. RegionInfo keeps two mutable static
 * values that are shared by the whole process.
 */
namespace ObdaVio.Infrastructure;
public static class Constants
{
    /// <summary>
    /// With the environment variable SELLAVIA_SERVICES_URL set (for example http://127.0.0.1:5187),
    /// its value replaces the scheme and host of a fixed service address; unset, the address stays.
    /// </summary>
    private static string ServiceUrl(string url)
    {
        var root = Environment.GetEnvironmentVariable("SELLAVIA_SERVICES_URL");
        // TrimEnd removes a trailing slash from the override root. PathAndQuery always starts with
        // a slash, so joining the two gives exactly one slash between host and path.
        return string.IsNullOrEmpty(root) ? url : root.TrimEnd('/') + new Uri(url).PathAndQuery;
    }

    public static class Name
    {
        public static string InstallerMsiName => "SellaviaMonitoringAgentInstaller.msi";
        public static string ShellMsiName => "SellaviaMSIInstaller.msi";
        public static string ConfigFileName => "config.dat";

        public static class Process
        {
            public static string Installer => "Sellavia.Rmm.Installer";
            public static string InstallerHandler => "Sellavia.Rmm.Installer.Handler";
            public static string Agent => "Sellavia.RemoteManagement.Agent";
            public static string Shell => "Sellavia.RemoteManagement.Shell";
            public static string TrayApp => "TrayApp";
            public static string OldTrayApp => "Sellavia.RemoteManagement.TrayApp";
        }
    }

    public class ApplicationInsights
    {
        public static string ConnectionString => "InstrumentationKey=<INSTRUMENTATION_KEY>;IngestionEndpoint=https://westus2-1.in.applicationinsights.azure.com/;LiveEndpoint=https://westus2.livediagnostics.monitor.azure.com/";
        /// <summary>
        /// Setup is a writable static field, unlike the get-only properties around it.
        /// </summary>
        public static string Setup = "ObdaVio Windows";
    }

    public static class API
    {
        /// <summary>
        /// These URLs are rebuilt on every read, so assigning SellaviaLoginApiUrl changes all of
        /// them from then on.
        /// </summary>
        public static string GetLicenseApiUrl => SellaviaLoginApiUrl + "/rmm/license";
        public static string LicenseVerificationApiUrl => SellaviaLoginApiUrl + "/rmm/license/verification";
        public static string WindowsRmmInstallScriptApiUrl => SellaviaLoginApiUrl + "/rmm/windows/install/script";
        public static string ParseInstallerNameLicenseKeyUrl => SellaviaLoginApiUrl + "/rmm/installer/license/parse";
        public static string DeviceRegistrationLimitApiUrl => SellaviaLoginApiUrl + "/rmm/device/registration/limit";
        /// <summary>
        /// This is built from SellaviaShortRunningApiUrl, not SellaviaLoginApiUrl, so only
        /// assignments to the short-running base change it.
        /// </summary>
        public static string MsiPackageUrls => SellaviaShortRunningApiUrl + "/rmm/getpackageurls";
        public static string SellaviaLoginApiUrl { get; set; } = "https://gw.usw.sellavia.example/rmm-login/api/login";
        /// <summary>
        /// InstallForm splits this value at "/api" and shows the part before it when the domain
        /// check fails.
        /// </summary>
        public static string SellaviaShortRunningApiUrl { get; set; } = "https://sr.rmm.pod1.usw.sellavia.example/api";
        /// <summary>
        /// These two addresses and the Cloudflare worker address can be redirected by the
        /// environment variable through ServiceUrl.
        /// </summary>
        public static string GetCleanUninstallScriptUrl => ServiceUrl("https://scripts.sellavia.example/clean-uninstall/raw/");
        public static string GetCompatibilityCheckListScriptUrl => ServiceUrl("https://scripts.sellavia.example/compatibility-check/raw");
    }

    public static class Cloudflare
    {
        public static string CloudflareWorkerUrl => ServiceUrl("https://rmm.reg.cf.sellavia.example/rmm/region/urls");
    }

    /// <summary>
    /// Both values stay null until some code assigns them.
    /// </summary>
    public static class RegionInfo
    {
        public static string? Region { get; set; }
        public static string? RegionId { get; set; }
    }
}

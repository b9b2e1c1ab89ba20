using ObdaVio.Infrastructure.Model;
using ObdaVio.Infrastructure.Model.ValidateDeviceRegistration;

namespace ObdaVio.Infrastructure.Api;

public interface ISellaviaApi
{
    Task<bool> CheckIfSellaviaTechDomainIsAvailable();
    /// <summary>
    /// exeNameEncryptedLicense is the text between the first "{" and "}" of the installer file
    /// name: "Sellavia {abc}(1).exe" gives "abc".
    /// </summary>
    Task<string> ParseInstallerNameLicenseAsync(string exeNameEncryptedLicense, string installerExeName);
    Task<bool> VerifyLicenseAsync(string licenseId, string installerExeName);
    Task<string?> GetWindowsRmmInstallScriptAsync(string licenseId);
    Task<GetMsiPackageUrlsResponse?> GetMsiPackageUrlsAsync();
    Task<string?> GetCleanUninstallScriptAsync();
    Task<string?> GetCompatibilityCheckListScriptAsync();
    Task<ValidateDeviceRegistrationResponse?> ValidateDeviceRegistrationLimit(string licenseId);
}

/*
 * Plain request and response shapes for the license, package-link and device-registration calls,
 * all registered with AppJsonContext for source-generated JSON.
 */
using System.Text.Json;

namespace ObdaVio.Infrastructure.Model
{
    internal record CheckLicenseIdRequest(string LicenseId, string InstallerExeName);

    internal class GetMsiPackageUrlsResponse
    {
        /// <summary>
        /// Both links are nullable, so a link missing from the JSON stays null.
        /// </summary>
        public string? RMMMsiURL { get; set; }

        public string? RMMInstallerMsiURL { get; set; }
    }

    internal record GetWindowsRmmDownloadScript(string LicenseId)
    {
    }

    internal class ParseInstallerNameLicenseRequest
    {
        /// <summary>
        /// Because these are required, an object initializer must set both values or the code won't
        /// compile.
        /// </summary>
        public required string ExeNameEncryptedLicense { get; set; }
        public required string InstallerExeName { get; set; }
    }
}
namespace ObdaVio.Infrastructure.Model.ValidateDeviceRegistration
{
    internal class ValidateDeviceRegistrationRequest
    {
        /// <summary>
        /// The null! initializer only quiets nullability warnings; the key is still null until it
        /// is set.
        /// </summary>
        public string LicenseKey { get; set; } = null!;
    }

    /// <summary>
    /// As a positional record, it is deserialized through its constructor parameters.
    /// </summary>
    internal record ValidateDeviceRegistrationResponse(bool IsSuccess, string ErrorMessage)
    {
    }
}

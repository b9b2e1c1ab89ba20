/*
 * Request bodies carrying a license ID or an encrypted license string, mostly with an installer
 * name; AppJsonContext registers all three records for serialization.
 */
using System.Text.Json.Serialization;

namespace ObdaVio.Infrastructure.Model
{
    public class ApiRequest
    {
    }

    [JsonSerializable(typeof(CheckLicenseIdRequest))]
    public record CheckLicenseIdRequest(string LicenseId, string InstallerExeName);

    [JsonSerializable(typeof(ParseInstallerNameLicenseRequest))]
    public record ParseInstallerNameLicenseRequest
    {
        /// <summary>
        /// Both properties are required, so an object initializer that omits either will not
        /// compile.
        /// </summary>
        public required string ExeNameEncryptedLicense { get; set; }
        public required string InstallerExeName { get; set; }
    }

    [JsonSerializable(typeof(GetWindowsRmmDownloadScript))]
    public record GetWindowsRmmDownloadScript(string LicenseId);
}

/*
 * Request payload pairing an encrypted license with the installer exe name; both are required
 * members, so every object initializer must set them.
 */
namespace ObdaVio.Infrastructure.Model;

public class ParseInstallerNameLicenseRequest
{
    public required string ExeNameEncryptedLicense { get; set; }
    public required string InstallerExeName { get; set; }
}

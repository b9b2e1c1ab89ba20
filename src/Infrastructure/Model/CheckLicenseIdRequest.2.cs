/*
 * Immutable request carrying a license id and the installer executable's name.
 */
namespace ObdaVio.Infrastructure.Model;

internal record CheckLicenseIdRequest(
    string LicenseId,
    string InstallerExeName);

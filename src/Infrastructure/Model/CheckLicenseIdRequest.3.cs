/*
 * Request payload carrying a license id and the installer executable name.
 */
namespace ObdaVio.Infrastructure.Model;

internal record CheckLicenseIdRequest(string LicenseId, string InstallerExeName);

/*
 * Installs or clean-uninstalls, returning an error flag and an optional message.
 */
namespace ObdaVio.Infrastructure.Manager;

public interface IInstallManager
{
    Task<(bool IsError, string? ReturnMessage)> InstallAsync(string licenseId);
    Task<(bool IsError, string? ReturnMessage)> CleanUninstallAsync();
}

/*
 * InstallForm proceeds to install only when this returns true.
 */
namespace ObdaVio.Infrastructure.Manager;

public interface IWindowsAppCleanUpManager
{
    Task<bool> UninstallSellaviaWindowsAppAsync();
}

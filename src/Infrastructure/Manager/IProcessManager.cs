/*
 * InstallForm treats a true result from the check as an existing installation.
 */
namespace ObdaVio.Infrastructure.Manager;

public interface IProcessManager
{
    bool CheckIfSellaviaProcessesAreRunning();
    void KillAllSellaviaProcesses();
}

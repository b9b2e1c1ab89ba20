/*
 * Detects and terminates the product's processes by name. A fixed list of four names from
 * Constants is both checked and killed, while two tray-app names are only ever killed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace ObdaVio.Infrastructure.Manager
{
    public class ProcessManager : IProcessManager
    {
        /// <summary>
        /// Compared against Process.ProcessName with default string equality, so matching is exact
        /// and case-sensitive.
        /// </summary>
        private string[] sellaviaProcesses = new[] { Constants.Name.Process.Installer,
            Constants.Name.Process.InstallerHandler,
            Constants.Name.Process.Shell,
            Constants.Name.Process.Agent};

        public bool CheckIfSellaviaProcessesAreRunning()
        {
            // Takes one snapshot of running processes; the projection is lazy, so each Contains
            // call re-enumerates that same snapshot.
            IEnumerable<string> processlist = Process.GetProcesses().Select(a => a.ProcessName);
            return sellaviaProcesses.Any(a => processlist.Contains(a));
        }

        public void KillAllSellaviaProcesses()
        {
            foreach (string processName in sellaviaProcesses)
            {
                KillProcessByName(processName);
            }

            KillProcessByName(Constants.Name.Process.TrayApp);
            KillProcessByName(Constants.Name.Process.OldTrayApp);
        }

        private void KillProcessByName(string processName)
        {
            Process[] processes = Process.GetProcessesByName(processName);

            if (processes.Length == 0)
            {
                return;
            }

            foreach (var process in processes)
            {
                // WaitForExit without a timeout blocks until each process has ended, so the
                // processes are gone when the method returns.
                process.Kill();
                process.WaitForExit();
            }
        }
    }
}

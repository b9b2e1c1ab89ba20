/*
 * Builds, once in the constructor, the fixed folder and file paths for downloaded MSI packages and
 * the configuration file, and exposes them as read-only strings. Nothing here creates folders or
 * checks that files exist; it only joins strings. Because IsDevelopment always returns false, the
 * Program Files branch is the one taken.
 */
using ObdaVio.Infrastructure.ConfigFileService;

namespace ObdaVio.Infrastructure.Path
{
    public class PathService : IPathService
    {
        private string _downloadMSIPath = string.Empty;
        private string _installerDownloadedMSIPath = string.Empty;
        private string _shellDownloadedMSIPath = string.Empty;
        private string _configFolderPath = string.Empty;
        private string _configFilePath = string.Empty;

        public PathService()
        {
            string rootPath;
            string configRoot;

            if (IsDevelopment())
            {
                rootPath = @"C:\VSO\RMM_Installer\";
                // Keeps the base directory text before the first "RMM_Installer" and points at a
                // sibling folder beside it.
                configRoot = AppDomain.CurrentDomain.BaseDirectory.Split("RMM_Installer")[0] + "Sellavia_MonitoringAgent\\";
            }
            else
            {
                // ProgramFiles depends on process bitness, for example C:\Program Files for a
                // 64-bit process, and rootPath keeps a trailing backslash.
                rootPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Sellavia\Installer\";
                configRoot = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Sellavia\";
            }

            // The download folder ends in Installer\DownloadMSI\, so the MSI names from
            // Constants.Name are appended straight after its trailing backslash.
            _downloadMSIPath = rootPath + @"DownloadMSI\";
            _installerDownloadedMSIPath = _downloadMSIPath + Constants.Name.InstallerMsiName;
            _shellDownloadedMSIPath = _downloadMSIPath + Constants.Name.ShellMsiName;

            _configFolderPath = configRoot + @"Config";
            // The config folder has no trailing backslash, so one is inserted before the file
            // name.
            _configFilePath = _configFolderPath + @"\" + Constants.Name.ConfigFileName;


        }

        public string DownloadMSIPath => _downloadMSIPath;

        public string InstallerDownloadedMSIPath => _installerDownloadedMSIPath;

        public string ShellDownloadedMSIPath => _shellDownloadedMSIPath;

        public string ConfigFolderPath => _configFolderPath;

        public string ConfigFilePath => _configFilePath;

        private bool IsDevelopment()
        {
            return false;
        }


    }
}

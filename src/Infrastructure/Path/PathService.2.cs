/*
 * Computes the installer's download and configuration paths once, in the constructor, and exposes
 * them as read-only properties. The download folder holds two MSI files whose names come from
 * constants, and the config file sits in a Config folder directly under the vendor folder. As
 * shown, IsDevelopment returns false, so the Program Files branch is the one taken.
 */
namespace ObdaVio.Infrastructure.Path;

public class PathService : IPathService
{
    private string _downloadMSIPath = string.Empty;
    private string _installerDownloadedMSIPath = string.Empty;
    private string _shellDownloadedMSIPath = string.Empty;

    private string _configFolderPath = string.Empty;
    private string _configFilePath = string.Empty;

    public PathService()
    {
        string basePath;
        string folderPath;

        if (IsDevelopment())
        {
            basePath = @"C:\VSO\RMM_Installer\";

            //Select the Repo folder
            folderPath = AppDomain.CurrentDomain.BaseDirectory.Split("RMM_Installer")[0] + @"Sellavia_MonitoringAgent\";
        }
        else
        {
            // SpecialFolder.ProgramFiles resolves to the x86 folder when the process runs as
            // 32-bit on 64-bit Windows, so these paths follow the process bitness.
            basePath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Sellavia\Installer\";
            folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles) + @"\Sellavia\";
        }

        _downloadMSIPath = basePath +  @"DownloadMSI\";
        _installerDownloadedMSIPath = _downloadMSIPath + Constants.Name.InstallerMsiName;
        _shellDownloadedMSIPath = _downloadMSIPath + Constants.Name.ShellMsiName;

        // folderPath already ends in a backslash, so Config is appended directly, while the file
        // name needs one added.
        _configFolderPath = folderPath + "Config";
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

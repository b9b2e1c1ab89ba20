/*
 * Exposes read-only paths for the downloaded installer packages and for the configuration folder
 * and file.
 */
namespace ObdaVio.Infrastructure.Path;

public interface IPathService
{
    string DownloadMSIPath { get; }
    string InstallerDownloadedMSIPath { get; }
    string ShellDownloadedMSIPath { get; }
    string ConfigFolderPath { get; }
    string ConfigFilePath { get; }
}

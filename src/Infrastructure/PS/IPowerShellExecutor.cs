namespace ObdaVio.Infrastructure.PS;

using System.Threading.Tasks;

public interface IPowerShellExecutor
{
    /// <summary>
    /// Every overload returns the output text with a success flag, so check the flag before
    /// trusting the text.
    /// </summary>
    Task<(string result, bool success)> ExecutePowershellAsync(string command, int timeoutInSeconds, bool registerTokenCancellation = true);
    Task<(string result, bool success)> ExecutePowershellAsync(string command, CancellationToken token = default, bool registerTokenCancellation = true);
    Task<(string result, bool success)> ExecutePowershellFromFileAsync(string fileName, string command, CancellationToken token);
    Task<(string result, bool success)> ExecuteCmdAsync(string command, CancellationToken token = default);
}

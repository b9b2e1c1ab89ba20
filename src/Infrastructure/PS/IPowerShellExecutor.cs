namespace ObdaVio.Infrastructure.PS;

using System.Threading.Tasks;

public interface IPowerShellExecutor
{
    /// <summary>
    /// Every overload returns the output text with a failure flag, so check the flag before
    /// trusting the text.
    /// </summary>
    Task<(string result, bool isError)> ExecutePowershellAsync(string command, int timeoutInSeconds, bool registerTokenCancellation = true);
    Task<(string result, bool isError)> ExecutePowershellAsync(string command, CancellationToken token = default, bool registerTokenCancellation = true);
    Task<(string result, bool isError)> ExecutePowershellFromFileAsync(string fileName, string command, CancellationToken token);
    Task<(string result, bool isError)> ExecuteCmdAsync(string command, CancellationToken token = default);
}

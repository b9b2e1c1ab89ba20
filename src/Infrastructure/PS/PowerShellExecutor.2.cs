/*
 * Runs shell commands in hidden child processes, either inline through powershell.exe or cmd.exe,
 * or by writing a PowerShell script to the temp folder and running it with -file. The PowerShell
 * methods first settle on a cancellation token and an argument string, then funnel into one
 * private runner that captures standard output and standard error; the cmd method repeats that
 * pattern inline. Results come back as a (text, isError) tuple instead of exceptions:
 * cancellations, thrown errors and anything written to standard error all yield isError true with
 * the relevant text.
 */
using ObdaVio.Infrastructure.PS.sService;
using System.Diagnostics;
using System.Text;

namespace ObdaVio.Infrastructure.PS;
public class PowerShellExecutor : IPowerShellExecutor
{
    /// <summary>
    /// Default limit in seconds, used whenever a caller passes no token.
    /// </summary>
    private static readonly int COMMAND_TIMEOUT = 20;


    public async Task<(string, bool)> ExecutePowershellAsync(string command, int timeoutInSeconds, bool registerTokenCancellation = true)
    {
        // The token cancels itself once timeoutInSeconds elapse, so passing 30 gives the whole run
        // a 30-second limit.
        var tokenSource = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutInSeconds));
        return await ExecutePowershellAsync(command, tokenSource.Token, registerTokenCancellation);
    }

    public async Task<(string, bool)> ExecutePowershellAsync(string command, CancellationToken token = default, bool registerTokenCancellation = true)
    {
        // A default token can never be cancelled, so it is swapped for one that fires after
        // COMMAND_TIMEOUT (20) seconds; an explicit token is used as given.
        if (token == default)
        {
            token = new CancellationTokenSource(TimeSpan.FromSeconds(COMMAND_TIMEOUT)).Token;
        }

        var args = $@"/c {command}";

        return await ExecutePowershell(args, token).ConfigureAwait(false);

    }

    public async Task<(string, bool)> ExecutePowershellFromFileAsync(string fileName, string command, CancellationToken token )
    {
        // The script goes into the user's temp folder under the caller's file name, and
        // File.WriteAllText overwrites any existing file of that name.
        var tempFilePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);

        // Encoded as UTF-8 with no byte order mark at the start of the script.
        File.WriteAllText(
            tempFilePath,
            command,
            new UTF8Encoding(false)
        );

        // The path is quoted so temp folders containing spaces still work; -NoProfile skips
        // profile scripts and the policy switch applies Unrestricted to this process only.
        var args =  $"-NoProfile -ExecutionPolicy unrestricted -file \"{tempFilePath}\"";

        return await ExecutePowershell(args, token);

    }

    private async Task<(string, bool)> ExecutePowershell(string arguments, CancellationToken token)
    {
        // Redirecting the streams requires UseShellExecute false; both streams are decoded as
        // UTF-8 and no window is shown.
        using var process = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "powershell.exe",                   
                Arguments = arguments,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
                StandardOutputEncoding = Encoding.UTF8,
                StandardErrorEncoding = Encoding.UTF8
            }
        };

        
        try
        {

            // The token given to Task.Run only stops the work if it is already cancelled before
            // starting; after that it is observed by WaitForExitAsync. The stream reads take no
            // token, and standard output is drained fully before standard error is read.
            return await Task.Run(async () =>
            {
                process.Start();

                var result = await process.StandardOutput.ReadToEndAsync();
                var error = await process.StandardError.ReadToEndAsync();

                await process.WaitForExitAsync(token);
                process.Close();

                // Any text on standard error marks the run as failed even if standard output also
                // has content; the exit code is not consulted.
                if (!string.IsNullOrEmpty(error))
                {
                    return (error, true);
                }


                // Output is lowercased before the check, so stdout containing e.g. "Thread Failed
                // To Start" also returns (stdout, true).
                if (!string.IsNullOrWhiteSpace(result) && result.ToLower().Contains("thread failed to start"))
                {
                    return (result, true);
                }

                return (result, false);
            }, token);


        }
        catch (TaskCanceledException e)
        {

            // Cancellation and every other exception end the same way: the process is closed and
            // the exception message comes back with isError true.
            process?.Close();
            return (e.Message, true);
        }
        catch (Exception e)
        {
            process.Close();
            return (e.Message, true);
        }

        
    }

    /// <summary>
    /// Runs the command through cmd.exe /c with the same default 20-second token and tuple
    /// contract, but without UTF-8 decoding or the "thread failed to start" check.
    /// </summary>
    public async Task<(string, bool)> ExecuteCmdAsync(string command, CancellationToken token = default)
    {
        if (token == default)
        {
            token = new CancellationTokenSource(TimeSpan.FromSeconds(COMMAND_TIMEOUT)).Token;
        }

        using var process = new Process
        {
            StartInfo = new ProcessStartInfo
            {
                FileName = "cmd.exe",
                Arguments = "/c " + command,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                UseShellExecute = false,
                CreateNoWindow = true,
            }
        };

        try
        {

            return await Task.Run(async () =>
            {
                process.Start();

                var result = await process.StandardOutput.ReadToEndAsync();
                var error = await process.StandardError.ReadToEndAsync();

                // This wait is synchronous and takes no token, so here the token only matters if
                // it is cancelled before Task.Run starts the work.
                process.WaitForExit();
                process.Close();

                if (!string.IsNullOrEmpty(error))
                {
                    return (error, true);
                }

                return (result, false);
            }, token);


        }
        catch (TaskCanceledException e)
        {

            process?.Close();
            return (e.Message, true);
        }
        catch (Exception e)
        {
            process.Close();
            return (e.Message, true);
        }
    }
}

/*
 * Runs command text through powershell.exe or cmd.exe as hidden child processes and returns a
 * tuple of output text and a failure flag. The two ExecutePowershellAsync overloads and
 * ExecutePowershellFromFileAsync only build the powershell.exe argument line and a cancellation
 * token. They then share ExecutePowershell, which starts the process, reads stdout and stderr to
 * the end while it waits, within the token, for the exit, and decides success. ExecuteCmdAsync
 * does the same for cmd.exe. Failure is judged from output text, never from the exit code. Every
 * exception or cancellation is turned into (message, true) rather than thrown.
 */
using System.Diagnostics;
using System.Text;

namespace ObdaVio.Infrastructure.PS
{
    /// <summary>
    /// Provides functionality to execute PowerShell and cmd commands and scripts from a .NET application. Commands
    /// are executed asynchronously, with options for timeout and cancellation.
    /// </summary>
    /// <remarks>Use this class to run PowerShell commands programmatically, such as automating system tasks or
    /// integrating PowerShell scripts into a C# workflow. The executor captures standard output and error streams,
    /// allowing you to process results or handle errors from the executed commands.</remarks>
    public class PowerShellExecutor : IPowerShellExecutor
    {
        /// <summary>
        /// Timeout in seconds applied when a caller supplies no token.
        /// </summary>
        private static readonly int COMMAND_TIMEOUT = 20;

        /// <inheritdoc />
        public async Task<(string, bool)> ExecutePowershellAsync(string command, int timeoutInSeconds, bool registerTokenCancellation = true)
        {
            // The timer starts at this call, so the timeout also covers process start-up; for
            // example, timeoutInSeconds 60 cancels 60 s after this line.
            return await ExecutePowershellAsync(
                            command,
                            new CancellationTokenSource(TimeSpan.FromSeconds(timeoutInSeconds)).Token,
                            registerTokenCancellation);
        }

        /// <inheritdoc />
        public async Task<(string, bool)> ExecutePowershellAsync(
            string command,
            CancellationToken token = default,
            bool registerTokenCancellation = true
            )
        {
            // default equals CancellationToken.None, so passing None explicitly also gets the
            // 20-second timeout, while any real token is used as given.
            if (token == default)
            {
                token = new CancellationTokenSource(TimeSpan.FromSeconds(COMMAND_TIMEOUT)).Token;
            }

            // The command is appended unescaped, so any quotes inside it must already suit the
            // powershell.exe command line.
            string arguments = "/c " + command;

            return await ExecutePowershell(arguments, token).ConfigureAwait(false);
        }

        /// <inheritdoc />
        public async Task<(string, bool)> ExecutePowershellFromFileAsync(
            string fileName,
            string command,
            CancellationToken token
            )
        {
            var filePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), fileName);
            // Writes into the temp folder under fileName, overwriting any file of that name;
            // UTF8Encoding(false) omits the byte-order mark.
            File.WriteAllText(filePath, command, new UTF8Encoding(false));

            // The path is quoted so that temp folders containing spaces still work; no default
            // timeout is added on this path, so the caller's token alone bounds the run.
            string arguments = $"-NoProfile -ExecutionPolicy unrestricted -file \"{filePath}\"";

            return await ExecutePowershell(arguments, token);
        }
        /// <summary>
        /// Starts powershell.exe asynchronously with the provided arguments and returns
        /// its stdout (on success) or stderr/exception message (on failure) plus
        /// a bool indicating whether it failed.
        /// </summary>
        private async Task<(string, bool)> ExecutePowershell(string arguments, CancellationToken token)
        {
            Process? process = null;
            using (var powerShellProcess = new Process()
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
            })
            {
                // Copied out of the using variable so that the catch blocks can close it; the
                // using still disposes it afterwards.
                process = powerShellProcess;
                try
                {
                    // If the token is already cancelled, Task.Run never starts the process, and
                    // awaiting it throws TaskCanceledException into the first catch.
                    return await Task.Run(async () =>
                    {
                        process.Start();

                        var resultTask = process.StandardOutput.ReadToEndAsync();
                        var errorTask = process.StandardError.ReadToEndAsync();
                        // If the token cancels during this wait, the exception lands in one of the
                        // catches, and both return (message, true).
                        await process.WaitForExitAsync(token);
                        string result = await resultTask;
                        string error = await errorTask;

                        process.Close();

                        // Any stderr text means failure, even with exit code 0; for example,
                        // stderr "x" with stdout "ok" returns ("x", true) and stdout is dropped.
                        if (!string.IsNullOrEmpty(error))
                        {
                            return (error, true);
                        }

                        // Stdout containing this phrase in any letter case is also a failure, and
                        // stdout is returned as the message.
                        if (!string.IsNullOrWhiteSpace(result) && result.ToLower().Contains("thread failed to start"))
                        {
                            return (result, true);
                        }

                        return (result, false);
                    }, token);
                }
                catch (TaskCanceledException ex)
                {
                    // The token ends the wait, not the run, so a process still running is stopped.
                    try { process?.Kill(); } catch (Exception) { }
                    if (process != null) { process.Close(); }

                    return (ex.Message, true);
                }
                catch (Exception e)
                {
                    process!.Close();
                    return (e.Message, true);
                }
            }
        }

        /// <inheritdoc />
        public async Task<(string, bool)> ExecuteCmdAsync(string command, CancellationToken token = default)
        {
            // Same default-token rule as the PowerShell overload: no token or
            // CancellationToken.None means a 20-second timeout.
            if (token == default)
            {
                token = new CancellationTokenSource(TimeSpan.FromSeconds(COMMAND_TIMEOUT)).Token;
            }

            Process? process = null;
            // Unlike the PowerShell path, no stream encoding is set, so output is decoded with the
            // process default encoding.
            using (var cmdProcess = new Process
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "cmd.exe",
                    Arguments = $"/c {command}",
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    UseShellExecute = false,
                    CreateNoWindow = true
                }
            })
            {
                process = cmdProcess;
                try
                {
                    return await Task.Run(async () =>
                    {
                        process.Start();

                        var resultTask = process.StandardOutput.ReadToEndAsync();
                        var errorTask = process.StandardError.ReadToEndAsync();
                        await process.WaitForExitAsync(token);
                        string result = await resultTask;
                        string error = await errorTask;

                        process.Close();

                        // There is no stdout phrase check here; only stderr text marks a failure.
                        if (!string.IsNullOrEmpty(error))
                        {
                            return (error, true);
                        }

                        return (result, false);
                    }, token);
                }
                catch (TaskCanceledException ex)
                {
                    // The token ends the wait, not the run, so a process still running is stopped.
                    try { process?.Kill(); } catch (Exception) { }
                    if (process != null) { process.Close(); }

                    return (ex.Message, true);
                }
                catch (Exception e)
                {
                    process!.Close();
                    return (e.Message, true);
                }
            }
        }
    }
}

using Microsoft.Extensions.DependencyInjection;
using ObdaVio.Infrastructure;
using ObdaVio.Infrastructure.Manager;
using ObdaVio.Infrastructure.PS;

namespace ObdaVio.Tests;

/// <summary>The work behind the licence check: removing the old agent, install, clean uninstall.</summary>
public class AgentTests
{
    // Where the stand-in's install script records what it installed.
    private static readonly string InstalledFile = Path.Combine(Path.GetTempPath(), "SellaviaAgent.installed");

    [Fact]
    public async Task InstallRemovesTheRunningAgentAndRunsTheInstallScriptForTheLicence()
    {
        using var services = await Setup.ReadyServicesAsync();
        // A copy of /bin/sleep under the agent's name, so a lookup by process name finds it;
        // disposing the Process object does not stop it.
        using var agent = Setup.StartProcessNamed(Constants.Name.Process.Agent);
        Assert.True(services.GetRequiredService<IProcessManager>().CheckIfSellaviaProcessesAreRunning());

        Assert.True(await services.GetRequiredService<IWindowsAppCleanUpManager>().UninstallSellaviaWindowsAppAsync());
        // HasExited shows that the uninstall ended the process rather than only reporting success.
        Assert.True(agent.HasExited);

        var (isError, message) = await services.GetRequiredService<IInstallManager>().InstallAsync("LIC-K7Q2M-0001");
        Assert.False(isError, message);
        Assert.Contains("LIC-K7Q2M-0001", File.ReadAllText(InstalledFile));
    }

    [Fact]
    public async Task CleanUninstallRunsTheServedScriptAndFailsWhenNoneComes()
    {
        using var services = await Setup.ReadyServicesAsync();
        var installManager = services.GetRequiredService<IInstallManager>();
        // The file is written first, so its removal proves the served script ran.
        File.WriteAllText(InstalledFile, "installed");

        Assert.False((await installManager.CleanUninstallAsync()).IsError);
        Assert.False(File.Exists(InstalledFile));

        // While the variable points at an address with no services, the script fetch fails and the
        // exact error tuple comes back.
        using (Setup.ServicesAt(Setup.DeadServicesUrl))
            Assert.Equal((true, "Failed to get clean uninstall script"), await installManager.CleanUninstallAsync());
    }

    /// <summary>
    /// The third case counts as a failure even though the text goes to normal output, and the last
    /// one fails because a 5-second sleep outlasts a 1-second limit.
    /// </summary>
    [Theory]
    [InlineData("Write-Output done", 30, false)]
    [InlineData("Write-Error broken", 30, true)]
    [InlineData("Write-Output 'Thread failed to start'", 30, true)]
    [InlineData("Start-Sleep 5", 1, true)]
    public async Task PowerShellRunFailsOnErrorTextOrTimeout(string command, int timeoutInSeconds, bool isError)
    {
        using var services = Setup.BuildServices();

        var (output, failed) = await services.GetRequiredService<IPowerShellExecutor>().ExecutePowershellAsync(command, timeoutInSeconds);

        Assert.True(isError == failed, output);
    }

    /// <summary>
    /// The 200000 bytes written to stderr only finish if the executor drains stderr while the
    /// process runs; the 20-second limit turns a hang there into a failed test.
    /// </summary>
    [Theory(Timeout = 20000)]
    [InlineData("echo done", 10, false)]
    [InlineData("head -c 200000 /dev/zero >&2", 10, true)] // more than a pipe holds
    [InlineData("sleep 5", 1, true)]
    public async Task CmdRunFailsOnErrorTextOrTimeout(string command, int timeoutInSeconds, bool isError)
    {
        // Needed before every run, because ExecuteCmdAsync starts cmd.exe, which exists here only
        // as the sh shim.
        Setup.PutCmdOnPath();
        using var services = Setup.BuildServices();
        // The limit reaches ExecuteCmdAsync only through this token.
        using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(timeoutInSeconds));

        var (output, failed) = await services.GetRequiredService<IPowerShellExecutor>().ExecuteCmdAsync(command, timeout.Token);

        Assert.True(isError == failed, output);
        // On success the output must be exactly "done" after trimming, so nothing may be added
        // around the command's own output.
        Assert.True(failed || output.Trim() == "done", output);
    }
}

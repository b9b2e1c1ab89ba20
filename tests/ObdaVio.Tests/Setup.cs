using System.Reflection;
using Microsoft.Extensions.DependencyInjection;
using ObdaVio.Forms;

namespace ObdaVio.Tests;

/// <summary>The setup's own service container, filled by Program.ConfigureServices.</summary>
internal static class Setup
{
    public static ServiceProvider BuildServices()
    {
        var services = new ServiceCollection();
        typeof(InstallForm).Assembly.GetType("ObdaVio.Program")!
            .GetMethod("ConfigureServices", BindingFlags.NonPublic | BindingFlags.Static)!
            .Invoke(null, new object[] { services });
        return services.BuildServiceProvider();
    }
}

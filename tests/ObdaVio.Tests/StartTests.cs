using Microsoft.Extensions.DependencyInjection;
using ObdaVio.Forms;

namespace ObdaVio.Tests;

public class StartTests
{
    [Fact]
    public void InstallFormIsBuiltFromProgramsServicesWithItsResources()
    {
        using var services = Setup.BuildServices();
        using var form = services.GetRequiredService<InstallForm>();

        Assert.Equal("Sellavia Setup", form.Text);
        Assert.NotNull(form.Icon);
        // The window's thread is the one that the program's entry point starts.
        Assert.True(typeof(InstallForm).Assembly.EntryPoint!.IsDefined(typeof(STAThreadAttribute), false));
    }
}

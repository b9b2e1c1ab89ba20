/*
 * Sets process-wide Windows Forms visual styles, text rendering and DPI mode before any window
 * exists.
 */
namespace ObdaVio;
internal static class ApplicationConfiguration
{
    public static void Initialize()
    {
        Application.EnableVisualStyles();
        Application.SetCompatibleTextRenderingDefault(false);
#if NET
        Application.SetHighDpiMode(HighDpiMode.SystemAware);
#endif
    }
}

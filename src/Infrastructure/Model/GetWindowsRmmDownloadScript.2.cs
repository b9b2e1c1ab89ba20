/*
 * Request payload carrying only a license id for a download script.
 */
namespace ObdaVio.Infrastructure.Model;

internal record GetWindowsRmmDownloadScript(string LicenseId);

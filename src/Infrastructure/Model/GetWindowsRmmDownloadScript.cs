/*
 * Immutable record carrying only a license id for a download-script request.
 */
namespace ObdaVio.Infrastructure.Model;
internal record GetWindowsRmmDownloadScript(string LicenseId);

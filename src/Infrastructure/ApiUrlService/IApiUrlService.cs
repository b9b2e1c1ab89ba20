/*
 * Resolves the service addresses from a short license key and returns a success flag with an
 * optional error message.
 */
namespace ObdaVio.Infrastructure.ApiUrlService;

public interface IApiUrlService
{
    Task<(bool isSuccess, string? errorMessage)> InitializeApiUrlsAsync(string shortLicenseKey, CancellationToken cancellationToken);
}

/*
 * GetOrCreateAsync returns an API URL response that may be null. It takes a callback that can
 * produce that response, along with an optional cancellation token.
 */
namespace ObdaVio.Infrastructure.ConfigFileService
{
    using System.Threading;
    using System.Threading.Tasks;
    using ObdaVio.Infrastructure.Model;

    public interface IConfigFileService
    {
        Task<CloudflareFunctionApiUrlResponse?> GetOrCreateAsync(Func<Task<CloudflareFunctionApiUrlResponse?>> cloudflareCallApi, CancellationToken cancellationToken = default);
    }
}

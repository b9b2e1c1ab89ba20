/*
 * Runs func as the named operation and returns a boolean success flag.
 */
namespace ObdaVio.Infrastructure.Retry;

public interface IRetrierService
{
    Task<bool> Retry(string operation, bool runForever, Func<Task<bool>> func, CancellationToken cancellationToken);
}

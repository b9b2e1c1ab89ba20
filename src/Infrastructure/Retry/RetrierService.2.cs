/*
 * Repeats an async check until it returns true, the attempt limit is hit or the token is
 * cancelled, with exponential back-off between tries. Exceptions from the check are logged and
 * counted as a failed attempt.
 */
using Microsoft.Extensions.Logging;

namespace ObdaVio.Infrastructure.Retry;

public class RetrierService : IRetrierService
{
    private readonly ILogger<RetrierService> _logger;
    public RetrierService(ILogger<RetrierService> logger) => _logger = logger;

    public async Task<bool> Retry(string operation, bool runForever, Func<Task<bool>> func,
        CancellationToken cancellationToken)
    {
        var retry = 1;
        while (!cancellationToken.IsCancellationRequested)
        {
            _logger.LogDebug($"{operation} Attempt: {retry}");

            try
            {
                if (await func())
                {
                    _logger.LogInformation($"{operation} Passed");
                    return true;
                }
            }
            catch (Exception e)
            {
                _logger.LogDebug($"{operation} Failed. Message: {e.Message}. Exception: {e}");
            }

            // Cancellation after an attempt throws OperationCanceledException instead of returning
            // false.
            cancellationToken.ThrowIfCancellationRequested();

            retry++;
            // Without runForever the loop stops once retry reaches 25, that is after 24 failed
            // attempts, and returns false.
            if (!runForever && retry == 25)
            {
                _logger.LogWarning($"{operation} Failed. Retry count reached {retry}.");
                break;
            }

            // The delay is 2^retry seconds: after attempt 1 it waits 4 s, after attempt 7 it waits
            // 256 s (logged as 4 minute(s) 16 second(s)); from attempt 8 on it is a flat 5
            // minutes.
            var waitTime = retry > 8
                ? new TimeSpan(0, 5, 0) // 5 minutes
                : TimeSpan.FromSeconds(Math.Pow(2, retry));

            _logger.LogDebug($"{operation} Next retry in {waitTime.Minutes} minute(s) {waitTime.Seconds} second(s)");

            await Task.Delay(waitTime, cancellationToken);
        }

        return false;
    }
}

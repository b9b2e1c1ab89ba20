/*
 * Calls an asynchronous check repeatedly until it returns true, counting both a false result and a
 * thrown exception as a failed attempt and waiting longer between attempts.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Threading.Tasks;
using System.Threading;


namespace ObdaVio.Infrastructure.Retry
{
    public class RetrierService : IRetrierService
    {
        private readonly ILogger<RetrierService> _logger;
        public RetrierService(ILogger<RetrierService> logger)
        {
            _logger = logger;
        }

        public async Task<bool> Retry(string operation, bool runForever, Func<Task<bool>> func, CancellationToken cancellationToken)
        {
            int retry = 1;
            while (!cancellationToken.IsCancellationRequested)
            {
                _logger.LogDebug($"{operation} Attempt: {retry}");
                try
                {
                    var result = await func();
                    if (result)
                    {
                        _logger.LogInformation($"{operation} Passed");
                        return true;
                    }
                }
                catch(Exception ex)
                {
                    _logger.LogDebug($"{operation} Failed. Message: {ex.Message}. Exception: {ex}");
                }
                // Exceptions from func are swallowed above, so this is where a cancelled token
                // surfaces as OperationCanceledException.
                cancellationToken.ThrowIfCancellationRequested();
                retry++;
                // retry is incremented before this test, so a bounded run makes at most 24
                // attempts and then returns false.
                if (!runForever && retry == 25)
                {
                    _logger.LogWarning($"{operation} Failed. Retry count reached {retry}.");
                    break;
                }
                // Waits 2^retry seconds: 4 s after the first failure, then 8, 16 and so on up to
                // 256 s (logged as 4 minute(s) 16 second(s)), then a flat 5 minutes.
                var delay = retry > 8 ? TimeSpan.FromMinutes(5) : TimeSpan.FromSeconds(Math.Pow(2, retry));
                _logger.LogDebug($"{operation} Next retry in {delay.Minutes} minute(s) {delay.Seconds} second(s)");
                await Task.Delay(delay, cancellationToken);
            }
            return false;
        }
    }
}

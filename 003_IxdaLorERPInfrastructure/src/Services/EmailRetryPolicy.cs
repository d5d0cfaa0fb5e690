using Microsoft.Extensions.Logging;

namespace IxdaLor.ERP.Infrastructure.Services
{
    /// <summary>
    /// Lightweight retry policy for email operations.
    /// Uses exponential backoff with configurable attempts and delay.
    /// </summary>
    public static class EmailRetryPolicy
    {
        /// <summary>
        /// Executes an async operation with retry logic.
        /// </summary>
        /// <param name="action">The async action to execute (returns true on success)</param>
        /// <param name="retryAttempts">Maximum number of retry attempts</param>
        /// <param name="retryDelaySeconds">Base delay between retries in seconds</param>
        /// <param name="logger">Optional logger</param>
        /// <returns>True if the action succeeded within the configured retries</returns>
        public static Task<bool> ExecuteWithRetryAsync(
            Func<Task<bool>> action,
            int retryAttempts,
            int retryDelaySeconds,
            ILogger? logger = null)
        {
            return ExecuteWithCustomSettingsAsync(action, retryAttempts, retryDelaySeconds, useExponentialBackoff: true, logger);
        }

        /// <summary>
        /// Executes an async operation with configurable retry logic including exponential backoff option.
        /// </summary>
        public static async Task<bool> ExecuteWithCustomSettingsAsync(
            Func<Task<bool>> action,
            int retryAttempts,
            int retryDelaySeconds,
            bool useExponentialBackoff = true,
            ILogger? logger = null)
        {
            // retryAttempts is the total number of calls, not extra tries; zero or less means the
            // action never runs and the result is false.
            var attempt = 1;
            while (attempt <= retryAttempts)
            {
                try
                {
                    var success = await action();
                    if (success)
                        return true;

                    if (attempt < retryAttempts)
                    {
                        // The wait doubles after each failure. With a base of 2 seconds the waits
                        // are 2, 4 and 8; no wait follows the last attempt.
                        var delay = useExponentialBackoff
                            ? retryDelaySeconds * Math.Pow(2, attempt - 1)
                            : retryDelaySeconds;
                        logger?.LogWarning("Email retry attempt {Attempt}/{MaxAttempts}: waiting {Delay}s.", attempt, retryAttempts, delay);
                        // No cancellation token is passed, so waits cannot be cut short, and large
                        // attempt counts can make very long total delays.
                        await Task.Delay(TimeSpan.FromSeconds(delay));
                    }
                }
                catch (Exception ex)
                {
                    logger?.LogWarning("Email retry attempt {Attempt}/{MaxAttempts}: exception: {Message}.", attempt, retryAttempts, ex.Message);

                    if (attempt < retryAttempts)
                    {
                        var delay = useExponentialBackoff
                            ? retryDelaySeconds * Math.Pow(2, attempt - 1)
                            : retryDelaySeconds;
                        await Task.Delay(TimeSpan.FromSeconds(delay));
                    }
                }
                attempt++;
            }

            return false;
        }
    }
}

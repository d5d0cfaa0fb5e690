using System.Net;
using IxdaLor.ERP.Application.Contracts;
using Microsoft.Extensions.Logging;

namespace IxdaLor.ERP.Infrastructure.Services.Messaging;

/// <summary>
/// Retry policy with exponential backoff for WhatsApp messaging.
/// Handles HTTP error codes, network errors, and exponential backoff calculation.
/// </summary>
public static class WhatsAppRetryPolicy
{
    /// <summary>
    /// Executes the action with retry policy using default retry settings.
    /// </summary>
    /// <param name="action">The action to execute. Pass a parameterless delegate.</param>
    /// <param name="retryAttempts">Number of retries after the first attempt.</param>
    /// <param name="retryDelaySeconds">Number of seconds the first retry should be delayed. Subsequent delays
    /// will be exponentially increased.</param>
    /// <param name="logger">Optional logger for retry attempts.</param>
    /// <returns>WhatsApp operation result after retries.</returns>
    public static Task<WhatsAppResult> ExecuteWithRetryAsync(
        Func<Task<WhatsAppResult>> action,
        int retryAttempts = 3,
        int retryDelaySeconds = 2,
        ILogger? logger = null)
    {
        return ExecuteWithCustomSettingsAsync(action, retryAttempts, retryDelaySeconds, true, logger);
    }

    /// <summary>
    /// Executes the action with retry policy using custom settings.
    /// </summary>
    /// <param name="action">The action to execute. Pass a parameterless delegate.</param>
    /// <param name="retryAttempts">Number of retries after the first attempt.</param>
    /// <param name="retryDelaySeconds">Number of seconds the first retry should be delayed. Subsequent delays
    /// will be exponentially increased.</param>
    /// <param name="useExponentialBackoff">Whether to use exponential backoff.</param>
    /// <param name="logger">Optional logger for retry attempts.</param>
    /// <returns>WhatsApp operation result after retries.</returns>
    public static async Task<WhatsAppResult> ExecuteWithCustomSettingsAsync(
        Func<Task<WhatsAppResult>> action,
        int retryAttempts,
        int retryDelaySeconds,
        bool useExponentialBackoff = true,
        ILogger? logger = null)
    {
        WhatsAppResult? lastResult = null;
        var attempt = 1;
        // With retryAttempts = 3 this makes at most four calls; zero means a single call and no
        // retries.
        while (attempt <= retryAttempts + 1) // +1 because the first attempt doesn't count as a retry
        {
            try
            {
                var result = await action();

                // Success
                if (result.Success)
                    return result;

                // Failed but may be recoverable
                lastResult = result;

                // Check HTTP status code from error message
                var httpCode = ParseHttpStatusCode(result.ErrorMessage);

                // Don't retry on Permanent errors
                if (httpCode.HasValue && PermanentErrorCodes.Contains(httpCode.Value))
                {
                    // Returned as is, without the "Failed after" wrapper used when retries run
                    // out.
                    return result; // Return immediately, don't retry
                }

                // Retry only on Temporary errors; otherwise unrecoverable
                if (!((httpCode.HasValue && TemporaryErrorCodes.Contains(httpCode.Value)) || !httpCode.HasValue) || attempt > retryAttempts)
                    break;

                // Exponential default: base 2 gives waits of 2, 4 and 8 seconds after attempts 1
                // to 3.
                var delay = CalculateDelay(retryDelaySeconds, attempt, useExponentialBackoff, httpCode);
                logger?.LogWarning(
                    "WhatsApp retry attempt {Attempt}/{MaxAttempts}: waiting {Delay}s. HTTP code: {HttpCode}. Error: {Error}",
                    attempt, retryAttempts, delay, httpCode?.ToString() ?? "N/A", result.ErrorMessage);
                // No cancellation token is passed, so waits always run to completion.
                await Task.Delay(TimeSpan.FromSeconds(delay));
            }
            catch (HttpRequestException ex)
            {
                // Network error - always retry
                lastResult = WhatsAppResult.Failed(ex.Message, lastResult?.MessageType ?? WhatsAppMessageType.Chat);

                // Exceptions other than HttpRequestException are not caught and escape on the
                // first throw.
                if (attempt > retryAttempts)
                    break;

                var delay = CalculateDelay(retryDelaySeconds, attempt, useExponentialBackoff, null);
                logger?.LogWarning(
                    "WhatsApp retry attempt {Attempt}/{MaxAttempts}: waiting {Delay}s. Network error: {Error}",
                    attempt, retryAttempts, delay, ex.Message);
                await Task.Delay(TimeSpan.FromSeconds(delay));
            }

            // Reached after every wait; success and permanent errors return before this.
            attempt++;
        }

        // All attempts failed
        var errorMessage = lastResult?.ErrorMessage ?? "Max retry attempts exhausted";
        // Falls back to Chat (text) when the last result carries no message type.
        var messageType = lastResult?.MessageType ?? WhatsAppMessageType.Chat;
        // The message reports the configured retry count even when the loop stopped earlier.
        return WhatsAppResult.Failed($"Failed after {retryAttempts} retries. Last error: {errorMessage}", messageType);
    }

    private static double CalculateDelay(int baseDelaySeconds, int attempt, bool useExponentialBackoff, int? httpCode)
    {
        double delay;

        if (useExponentialBackoff)
        {
            // Exponential backoff: 2^(attempt-1) * baseDelay
            delay = baseDelaySeconds * Math.Pow(2, attempt - 1);
        }
        else
        {
            // Linear backoff: constant delay
            delay = baseDelaySeconds;
        }

        // Special handling for 429 TooManyRequests - double the delay
        if (httpCode == 429)
        {
            // Rate limiting doubles the wait again: base 2 on attempt 2 gives 2 × 2 × 2 = 8
            // seconds.
            delay = delay * 2;
        }

        return delay;
    }

    /// <summary>
    /// Parses HTTP status code from error message.
    /// </summary>
    private static int? ParseHttpStatusCode(string? errorMessage)
    {
        if (string.IsNullOrWhiteSpace(errorMessage))
            return null;

        // Try to find known error codes in the message
        foreach (var code in TemporaryErrorCodes.Concat(PermanentErrorCodes))
        {
            // Plain substring match, so a code is found anywhere in the text, including inside
            // longer numbers; temporary codes are checked first.
            if (errorMessage.Contains(code.ToString()))
                return code;
        }

        return null;
    }

    // Temporary errors - worth retrying
    private static readonly HashSet<int> TemporaryErrorCodes = new()
    {
        (int)HttpStatusCode.RequestTimeout,      // 408
        (int)HttpStatusCode.TooManyRequests,     // 429
        (int)HttpStatusCode.InternalServerError, // 500
        (int)HttpStatusCode.BadGateway,          // 502
        (int)HttpStatusCode.ServiceUnavailable,  // 503
        (int)HttpStatusCode.GatewayTimeout       // 504
    };

    // Permanent errors - don't retry
    private static readonly HashSet<int> PermanentErrorCodes = new()
    {
        (int)HttpStatusCode.BadRequest,    // 400
        (int)HttpStatusCode.Unauthorized,  // 401
        (int)HttpStatusCode.Forbidden      // 403
    };
}

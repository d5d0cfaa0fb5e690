/*
 * Sends WhatsApp text, image and document messages by posting form data, token included, to
 * relative paths built from the instance id. These paths resolve against the injected HttpClient's
 * base address. Each public send runs the same checks in the same order: a disabled check,
 * optional phone validation, the rate limiter, content checks, and only then the HTTP call wrapped
 * in the retry policy. The limiter keeps a daily counter and per-phone one-minute queues, shared
 * under one lock by all calls on this instance. CanSend only reads that state; RecordSend updates
 * it after a response parses as sent. Each failed check returns a failed WhatsAppResult rather
 * than throwing.
 */
using System.Net.Http;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Infrastructure.Services.Messaging;
using WhatsAppSettings = IxdaLor.ERP.Application.Contracts.WhatsAppSettings;

namespace IxdaLor.ERP.Infrastructure.Services;

public class WhatsAppService : IWhatsAppService
{
    private readonly HttpClient _httpClient;
    private readonly WhatsAppSettings _settings;
    private readonly ILogger<WhatsAppService> _logger;
    /// <summary>
    /// Set only in the constructor; when true, every public send fails at once without touching the
    /// rate limiter.
    /// </summary>
    private bool _isDisabled;
    /// <summary>
    /// Counts sends since _dailyCounterDate; CanSend resets it lazily when the local date changes.
    /// </summary>
    private int _dailyMessageCount;
    /// <summary>
    /// Timestamps of recent successful sends, keyed by the phone string exactly as passed in.
    /// Because of this, "+441234567890" and "441234567890" have separate windows.
    /// </summary>
    private readonly Dictionary<string, Queue<DateTime>> _phoneRateLimiter = new();
    private DateTime _dailyCounterDate = DateTime.Today;
    /// <summary>
    /// Guards both counters and the dictionary, which have no synchronization of their own.
    /// </summary>
    private readonly object _rateLimiterLock = new();

    public WhatsAppService(
        HttpClient httpClient,
        IOptions<WhatsAppSettings> settings,
        ILogger<WhatsAppService> logger)
    {
        _httpClient = httpClient;
        _settings = settings.Value;
        _logger = logger;

        // Validate configuration at construction
        if (string.IsNullOrEmpty(_settings.InstanceId) || string.IsNullOrEmpty(_settings.ApiToken))
        {
            _logger.LogWarning(
                "WhatsApp service is disabled: InstanceId or ApiToken is not configured.");
            _isDisabled = true;
        }
    }

    private bool IsDisabled => _isDisabled;

    /// <summary>
    /// Strips a leading '+' from phoneNumber, then validates: must contain only
    /// digits and be 10–15 characters long.
    /// </summary>
    private static (bool Valid, string ErrorMessage) ValidatePhoneNumber(string phoneNumber)
    {
        if (string.IsNullOrEmpty(phoneNumber))
        {
            return (false, "Phone number is required.");
        }

        // Only one leading '+' is removed. Example: "+441234567890" normalizes to 12 digits and
        // passes, while "44-1234-567890" fails on the dashes.
        var normalized = phoneNumber.StartsWith('+') ? phoneNumber.Substring(1) : phoneNumber;

        if (normalized.Any(c => !char.IsDigit(c)))
        {
            return (false, "Phone number must contain digits only.");
        }

        // Bounds are inclusive: 10 and 15 digits pass, 9 and 16 fail.
        if (normalized.Length < 10 || normalized.Length > 15)
        {
            return (false, $"Phone number must be between 10 and 15 digits (got {normalized.Length}).");
        }

        return (true, null);
    }

    /// <summary>
    /// Masks a phone number for logging: keeps the country code prefix (3 digits) and the
    /// last 4 digits, replacing the middle with "****". Returns the full number if too short.
    /// </summary>
    private static string MaskPhoneNumber(string phoneNumber)
    {
        var normalized = phoneNumber.StartsWith('+') ? phoneNumber.Substring(1) : phoneNumber;

        // Below 7 digits a 3-digit prefix and a 4-digit suffix would overlap, so the number is
        // returned unmasked apart from the added '+'.
        if (normalized.Length < 7)
        {
            return "+" + normalized;
        }

        // Example: "+441234567890" becomes "+441****7890"; the middle is always four stars,
        // whatever its real length.
        var prefix = normalized.Substring(0, 3);
        var suffix = normalized.Substring(normalized.Length - 4);
        return "+" + prefix + "****" + suffix;
    }

    /// <summary>
    /// Validates that the message body is non-empty and within the configured maximum length.
    /// </summary>
    private (bool Valid, string ErrorMessage) ValidateTextBody(string body)
    {
        // Whitespace-only bodies are rejected as empty.
        if (string.IsNullOrWhiteSpace(body))
        {
            return (false, "Message body is required.");
        }

        // Length is counted in UTF-16 chars, so a character outside the basic plane counts as two.
        if (body.Length > _settings.MaxTextLength)
        {
            return (false, $"Message body exceeds the maximum allowed length of {_settings.MaxTextLength} characters.");
        }

        return (true, null);
    }

    /// <summary>
    /// Checks the global daily cap and the per-phone minute rate limit.
    /// Thread-safe via lock.
    /// </summary>
    private (bool Allowed, string Reason) CanSend(string phoneNumber)
    {
        lock (_rateLimiterLock)
        {
            // Reset daily counter at day boundary
            if (DateTime.Today != _dailyCounterDate)
            {
                _dailyMessageCount = 0;
                _dailyCounterDate = DateTime.Today;
            }

            // Daily cap — blocks everything
            if (_dailyMessageCount >= _settings.MaxMessagesPerDay)
            {
                return (false, "Daily message limit reached");
            }

            // Per-phone minute window
            if (!_phoneRateLimiter.TryGetValue(phoneNumber, out var window))
            {
                window = new Queue<DateTime>();
                _phoneRateLimiter[phoneNumber] = window;
            }

            // Evict timestamps older than 1 minute
            var oneMinuteAgo = DateTime.Now.AddMinutes(-1);
            while (window.Count > 0 && window.Peek() < oneMinuteAgo)
            {
                window.Dequeue();
            }

            if (window.Count >= _settings.MessageRateLimit)
            {
                return (false, "Rate limit exceeded for this phone number");
            }

            // Nothing is reserved here; the slot is only taken when RecordSend runs after a
            // confirmed send.
            return (true, null);
        }
    }

    /// <summary>
    /// Records a successful send — appends a timestamp for the phone and increments daily counter.
    /// Thread-safe via lock.
    /// </summary>
    private void RecordSend(string phoneNumber)
    {
        lock (_rateLimiterLock)
        {
            // Only sends the API reported as sent reach here, so refused, failed or unparseable
            // attempts never use up quota.
            _dailyMessageCount++;

            if (!_phoneRateLimiter.TryGetValue(phoneNumber, out var window))
            {
                window = new Queue<DateTime>();
                _phoneRateLimiter[phoneNumber] = window;
            }

            // Uses local DateTime.Now, the same clock CanSend uses for eviction.
            window.Enqueue(DateTime.Now);
        }
    }

    /// <summary>
    /// Reads a file from disk and returns its content encoded as Base64.
    /// </summary>
    private static string ReadFileAsBase64(string filePath)
    {
        // The whole file is loaded into memory; the send methods run ValidateFileSize first, which
        // bounds how large that can be.
        var bytes = File.ReadAllBytes(filePath);
        return Convert.ToBase64String(bytes);
    }

    /// <summary>
    /// Validates that the file exists and does not exceed the configured maximum size.
    /// </summary>
    private (bool Valid, string ErrorMessage) ValidateFileSize(string filePath)
    {
        var fileInfo = new FileInfo(filePath);
        if (!fileInfo.Exists)
        {
            return (false, $"File not found: {filePath}");
        }

        // Example: 5,242,880 bytes is 5.0 MB; the check uses >, so a file exactly at the limit
        // passes.
        var sizeMb = fileInfo.Length / (1024.0 * 1024.0);
        if (sizeMb > _settings.MaxFileSizeMB)
        {
            return (false, $"File size {sizeMb:F1}MB exceeds maximum allowed {_settings.MaxFileSizeMB}MB");
        }

        return (true, null);
    }

    /// <summary>
    /// Validates that the image file has a supported extension (.jpg, .jpeg, .png, .webp).
    /// </summary>
    private static (bool Valid, string ErrorMessage) ValidateImageFormat(string filePath)
    {
        // Only the extension is checked, case-insensitively; a path without an extension yields an
        // empty string and is refused.
        var extension = Path.GetExtension(filePath).ToLowerInvariant();
        string[] allowedExtensions = { ".jpg", ".jpeg", ".png", ".webp" };

        if (!allowedExtensions.Contains(extension))
        {
            return (false, "Unsupported image format. Supported: JPEG, PNG, WEBP");
        }

        return (true, null);
    }

    /// <summary>
    /// Validates that the document file has a supported extension (.pdf, .xlsx, .xls, .docx, .doc, .csv, .zip).
    /// </summary>
    private static (bool Valid, string ErrorMessage) ValidateDocumentFormat(string filePath)
    {
        // Uses the same extension-only, case-insensitive rule as the image check.
        var extension = Path.GetExtension(filePath).ToLowerInvariant();
        string[] allowedExtensions = { ".pdf", ".xlsx", ".xls", ".docx", ".doc", ".csv", ".zip" };

        if (!allowedExtensions.Contains(extension))
        {
            return (false, "Unsupported document format. Supported: PDF, XLSX, XLS, DOCX, DOC, CSV, ZIP");
        }

        return (true, null);
    }

    /// <summary>
    /// Returns true if the given string looks like an HTTP/HTTPS URL rather than a file path.
    /// </summary>
    private static bool IsUrl(string source)
    {
        // The send methods treat any other string, including other URI schemes, as a local file
        // path.
        return source.StartsWith("http://", StringComparison.OrdinalIgnoreCase)
            || source.StartsWith("https://", StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Parses the UltraMsg API response JSON and maps it to a WhatsAppResult.
    /// </summary>
    private WhatsAppResult ParseApiResponse(string responseContent, WhatsAppMessageType messageType)
    {
        try
        {
            using var doc = JsonDocument.Parse(responseContent);
            var root = doc.RootElement;

            // Success depends only on the body's sent flag; the HTTP status code is not consulted.
            var sent = false;
            if (root.TryGetProperty("sent", out var sentEl))
            {
                // Accepts a JSON true or the string "true" in any case; "false", numbers and a
                // missing flag all count as not sent.
                sent = sentEl.ValueKind == JsonValueKind.True
                    || (sentEl.ValueKind == JsonValueKind.String && sentEl.GetString()?.Equals("true", StringComparison.OrdinalIgnoreCase) == true);
            }

            if (sent)
            {
                var messageId = 0;
                if (root.TryGetProperty("id", out var idEl))
                {
                    // A non-numeric id, such as a string, leaves the id at 0 while the send still
                    // counts as succeeded.
                    messageId = idEl.ValueKind == JsonValueKind.Number ? idEl.GetInt32() : 0;
                }

                return WhatsAppResult.Succeeded(messageId, messageType);
            }

            // A failed send whose body has no message property reports "Unknown error".
            var errorMessage = "Unknown error";
            if (root.TryGetProperty("message", out var msgEl))
            {
                errorMessage = msgEl.GetString() ?? errorMessage;
            }

            return WhatsAppResult.Failed(errorMessage, messageType);
        }
        catch (JsonException ex)
        {
            // Non-JSON bodies, such as an HTML error page, become a failed result instead of an
            // exception.
            return WhatsAppResult.Failed($"Failed to parse API response: {ex.Message}", messageType);
        }
    }

    private async Task<WhatsAppResult> ExecuteSendAsync(
        Func<Task<WhatsAppResult>> sendAction,
        string maskedPhone,
        WhatsAppMessageType messageType)
    {
        // Retry count and delay come from settings. The delegate records quota itself, so only an
        // attempt the API reports as sent is counted.
        var result = await WhatsAppRetryPolicy.ExecuteWithRetryAsync(
            sendAction,
            _settings.RetryAttempts,
            _settings.RetryDelaySeconds,
            _logger);

        // As everywhere in this class, logs carry only the masked number.
        if (result.Success)
        {
            _logger.LogInformation(
                "WhatsApp {MessageType} sent to {MaskedPhone}, MessageId: {MessageId}",
                messageType, maskedPhone, result.MessageId);
        }
        else
        {
            _logger.LogError(
                "WhatsApp {MessageType} failed for {MaskedPhone}: {Error}",
                messageType, maskedPhone, result.ErrorMessage);
        }

        return result;
    }

    public async Task<WhatsAppResult> SendTextMessageAsync(string phoneNumber, string body)
    {
        if (IsDisabled)
        {
            return WhatsAppResult.Failed("WhatsApp service is disabled", WhatsAppMessageType.Chat);
        }

        // Phone validation is optional; with it off, any string reaches the rate limiter and the
        // API unchanged.
        if (_settings.EnablePhoneValidation)
        {
            var (valid, error) = ValidatePhoneNumber(phoneNumber);
            if (!valid)
            {
                return WhatsAppResult.Failed(error, WhatsAppMessageType.Chat);
            }
        }

        // The rate check runs before the body check. A number already over its limit is therefore
        // refused with the rate-limit reason even when its body is also invalid.
        var (allowed, reason) = CanSend(phoneNumber);
        if (!allowed)
        {
            _logger.LogWarning("WhatsApp Chat rate limited for {MaskedPhone}: {Reason}", MaskPhoneNumber(phoneNumber), reason);
            return WhatsAppResult.Failed(reason, WhatsAppMessageType.Chat);
        }

        var (bodyValid, bodyError) = ValidateTextBody(body);
        if (!bodyValid)
        {
            return WhatsAppResult.Failed(bodyError, WhatsAppMessageType.Chat);
        }

        // Masked once here and reused by the delegate's log line and by ExecuteSendAsync.
        var maskedPhone = MaskPhoneNumber(phoneNumber);
        // A relative path; the HttpClient's base address supplies scheme and host.
        var endpoint = $"{_settings.InstanceId}/messages/chat";

        return await ExecuteSendAsync(async () =>
        {
            _logger.LogDebug("Sending WhatsApp chat to {MaskedPhone}, endpoint: {Endpoint}", maskedPhone, endpoint);

            // The API token travels in the form body of each request, not in a header.
            var formData = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["token"] = _settings.ApiToken,
                ["to"] = phoneNumber,
                ["body"] = body
            });

            // Timing covers only the POST, not reading the response body.
            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = await _httpClient.PostAsync(endpoint, formData);
            sw.Stop();
            _logger.LogDebug("UltraMsg API responded in {ElapsedMs}ms", sw.ElapsedMilliseconds);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = ParseApiResponse(responseContent, WhatsAppMessageType.Chat);
            // Recording happens inside the delegate, immediately after a response parsed as sent.
            if (result.Success) RecordSend(phoneNumber);
            return result;
        }, maskedPhone, WhatsAppMessageType.Chat);
    }

    public async Task<WhatsAppResult> SendImageAsync(string phoneNumber, string imageSource, string? caption = null)
    {
        if (IsDisabled)
        {
            return WhatsAppResult.Failed("WhatsApp service is disabled", WhatsAppMessageType.Image);
        }

        if (_settings.EnablePhoneValidation)
        {
            var (valid, error) = ValidatePhoneNumber(phoneNumber);
            if (!valid)
            {
                return WhatsAppResult.Failed(error, WhatsAppMessageType.Image);
            }
        }

        var (allowed, reason) = CanSend(phoneNumber);
        if (!allowed)
        {
            _logger.LogWarning("WhatsApp Image rate limited for {MaskedPhone}: {Reason}", MaskPhoneNumber(phoneNumber), reason);
            return WhatsAppResult.Failed(reason, WhatsAppMessageType.Image);
        }

        // URLs skip format and size checks; only local paths are validated.
        if (!IsUrl(imageSource))
        {
            // Format is checked before existence and size. So a missing file with an unsupported
            // extension reports the format error, not "File not found".
            var (formatValid, formatError) = ValidateImageFormat(imageSource);
            if (!formatValid)
            {
                return WhatsAppResult.Failed(formatError, WhatsAppMessageType.Image);
            }

            var (sizeValid, sizeError) = ValidateFileSize(imageSource);
            if (!sizeValid)
            {
                return WhatsAppResult.Failed(sizeError, WhatsAppMessageType.Image);
            }
        }

        var maskedPhone = MaskPhoneNumber(phoneNumber);
        var endpoint = $"{_settings.InstanceId}/messages/image";

        return await ExecuteSendAsync(async () =>
        {
            string imageValue;
            // The file is read only inside the delegate, after every check has passed; the image
            // field carries either the URL or the file's Base64 text.
            if (IsUrl(imageSource))
            {
                imageValue = imageSource;
            }
            else
            {
                // The size is measured again here only for the debug log.
                var fileInfo = new FileInfo(imageSource);
                var sizeMb = fileInfo.Length / (1024.0 * 1024.0);
                _logger.LogDebug("Sending image file {Filename}, size {SizeMB:F1}MB", Path.GetFileName(imageSource), sizeMb);
                imageValue = ReadFileAsBase64(imageSource);
            }

            var formData = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["token"] = _settings.ApiToken,
                ["to"] = phoneNumber,
                ["image"] = imageValue,
                ["caption"] = caption ?? string.Empty
            });

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = await _httpClient.PostAsync(endpoint, formData);
            sw.Stop();
            _logger.LogDebug("UltraMsg API responded in {ElapsedMs}ms", sw.ElapsedMilliseconds);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = ParseApiResponse(responseContent, WhatsAppMessageType.Image);
            if (result.Success) RecordSend(phoneNumber);
            return result;
        }, maskedPhone, WhatsAppMessageType.Image);
    }

    public async Task<WhatsAppResult> SendDocumentAsync(string phoneNumber, string documentSource, string filename)
    {
        if (IsDisabled)
        {
            return WhatsAppResult.Failed("WhatsApp service is disabled", WhatsAppMessageType.Document);
        }

        if (_settings.EnablePhoneValidation)
        {
            var (valid, error) = ValidatePhoneNumber(phoneNumber);
            if (!valid)
            {
                return WhatsAppResult.Failed(error, WhatsAppMessageType.Document);
            }
        }

        var (allowed, reason) = CanSend(phoneNumber);
        if (!allowed)
        {
            _logger.LogWarning("WhatsApp Document rate limited for {MaskedPhone}: {Reason}", MaskPhoneNumber(phoneNumber), reason);
            return WhatsAppResult.Failed(reason, WhatsAppMessageType.Document);
        }

        // As for images, URLs bypass the checks, while local paths are checked for format and then
        // for existence and size.
        if (!IsUrl(documentSource))
        {
            var (formatValid, formatError) = ValidateDocumentFormat(documentSource);
            if (!formatValid)
            {
                return WhatsAppResult.Failed(formatError, WhatsAppMessageType.Document);
            }

            var (sizeValid, sizeError) = ValidateFileSize(documentSource);
            if (!sizeValid)
            {
                return WhatsAppResult.Failed(sizeError, WhatsAppMessageType.Document);
            }
        }

        var maskedPhone = MaskPhoneNumber(phoneNumber);
        var endpoint = $"{_settings.InstanceId}/messages/document";

        return await ExecuteSendAsync(async () =>
        {
            string documentValue;
            if (IsUrl(documentSource))
            {
                documentValue = documentSource;
            }
            else
            {
                var fileInfo = new FileInfo(documentSource);
                var sizeMb = fileInfo.Length / (1024.0 * 1024.0);
                // The log shows the caller-supplied filename, not the name taken from the path.
                _logger.LogDebug("Sending document file {Filename}, size {SizeMB:F1}MB", filename, sizeMb);
                documentValue = ReadFileAsBase64(documentSource);
            }

            var formData = new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["token"] = _settings.ApiToken,
                ["to"] = phoneNumber,
                ["document"] = documentValue,
                ["filename"] = filename
            });

            var sw = System.Diagnostics.Stopwatch.StartNew();
            var response = await _httpClient.PostAsync(endpoint, formData);
            sw.Stop();
            _logger.LogDebug("UltraMsg API responded in {ElapsedMs}ms", sw.ElapsedMilliseconds);
            var responseContent = await response.Content.ReadAsStringAsync();
            var result = ParseApiResponse(responseContent, WhatsAppMessageType.Document);
            if (result.Success) RecordSend(phoneNumber);
            return result;
        }, maskedPhone, WhatsAppMessageType.Document);
    }
}

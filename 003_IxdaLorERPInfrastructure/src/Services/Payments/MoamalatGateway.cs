/*
 * Handles two steps of a payment with the gateway. CreateIntent builds the signed set of fields
 * that a hosted checkout page needs. GetStatusAsync later asks the gateway's transaction filter
 * endpoint whether a payment with the same merchant reference was approved. Both steps sign their
 * fields through Sign with the configured secure key, and each stamps its request with the local
 * clock in its own format. During the status call, HTTP, parsing and network failures are caught
 * and produce a result whose IsConclusive flag stays false. Populate only searches the payload
 * once the body has the expected Transactions shape.
 */
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Payments;

namespace IxdaLor.ERP.Infrastructure.Services.Payments;

/// <summary>
/// Gateway client for Moamalat.
///
/// Builds the signed checkout intent for the hosted payment page and polls
/// <c>FilterTransactions</c> by merchant reference. A matching transaction with an approved
/// status is what establishes payment.
/// </summary>
public sealed class MoamalatGateway : IMoamalatGateway
{
    private readonly HttpClient _http;
    private readonly MoamalatOptions _options;
    private readonly ILogger<MoamalatGateway> _logger;

    public MoamalatGateway(HttpClient http, IOptions<MoamalatOptions> options,
        ILogger<MoamalatGateway> logger)
    {
        _http = http;
        _options = options.Value;
        _logger = logger;
    }

    /// <summary>
    /// True only when merchant, terminal and secure key are all non-blank; the endpoint and script
    /// URLs are not part of this check.
    /// </summary>
    public bool IsConfigured =>
        !string.IsNullOrWhiteSpace(_options.MerchantId) &&
        !string.IsNullOrWhiteSpace(_options.TerminalId) &&
        !string.IsNullOrWhiteSpace(_options.SecureKey);

    public MoamalatIntentModel CreateIntent(decimal amount, string merchantReference)
    {
        // The amount goes out as a minor-unit string, and that same string is both placed in the
        // model and signed, so the hash covers exactly the amount the page receives.
        var amountTrxn = ToMinorUnits(amount);
        // One timestamp, in local time to the minute, feeds both the model and the hash; reading
        // the clock twice could sign a different minute than the one sent.
        var dateTime = DateTime.Now.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);

        return new MoamalatIntentModel
        {
            MerchantId = _options.MerchantId,
            TerminalId = _options.TerminalId,
            AmountTrxn = amountTrxn,
            MerchantReference = merchantReference,
            TrxDateTime = dateTime,
            ScriptUrl = _options.LightboxScriptUrl,
            SecureHash = Sign(new Dictionary<string, string>
            {
                ["Amount"] = amountTrxn,
                ["DateTimeLocalTrxn"] = dateTime,
                ["MerchantId"] = _options.MerchantId,
                ["MerchantReference"] = merchantReference,
                ["TerminalId"] = _options.TerminalId
            })
        };
    }

    public async Task<MoamalatStatusModel> GetStatusAsync(string merchantReference,
        CancellationToken cancellationToken = default)
    {
        var result = new MoamalatStatusModel { MerchantReference = merchantReference };
        // The status query uses a two-digit year and includes seconds, unlike the intent's format;
        // this one string is placed in the body and also signed.
        var dateTime = DateTime.Now.ToString("yyMMddHHmmss", CultureInfo.InvariantCulture);

        var body = new Dictionary<string, object?>
        {
            ["MerchantId"] = _options.MerchantId,
            ["TerminalId"] = _options.TerminalId,
            ["MerchantReference"] = merchantReference,
            ["DisplayLength"] = "10",
            ["DisplayStart"] = "0",
            ["DateTimeLocalTrxn"] = dateTime,
            ["SecureHash"] = Sign(new Dictionary<string, string>
            {
                ["DateTimeLocalTrxn"] = dateTime,
                ["MerchantId"] = _options.MerchantId,
                ["TerminalId"] = _options.TerminalId
            })
        };

        try
        {
            using var request = new HttpRequestMessage(HttpMethod.Post,
                _options.FilterTransactionsUrl)
            {
                Content = new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8,
                    "application/json")
            };
            request.Headers.Accept.ParseAdd("application/json");
            request.Headers.UserAgent.ParseAdd("Quanevik-ERP/1.0");

            using var response = await _http.SendAsync(request, cancellationToken);
            var raw = await response.Content.ReadAsStringAsync(cancellationToken);
            // Raw is kept even for non-success statuses and error bodies, so callers can inspect
            // what actually came back.
            result.Raw = raw;

            if (!response.IsSuccessStatusCode)
            {
                // A failed request says nothing about the payment, so the result stays inconclusive.
                _logger.LogWarning("Moamalat FilterTransactions returned {Status} for {Reference}",
                    (int)response.StatusCode, merchantReference);
                return result;
            }

            if (!TryReadTransactions(raw))
            {
                // A body without a Transactions collection is an error, not an absent payment.
                _logger.LogWarning("Moamalat FilterTransactions returned an error body for {Reference}: {Body}",
                    merchantReference, raw);
                return result;
            }

            // Conclusive from here on: if Populate finds no approved match, the result means the
            // gateway listed nothing approved for this reference, not that the check failed.
            result.IsConclusive = true;
            Populate(result, raw);
        }
        catch (Exception ex)
        {
            // Any exception ends here, including an OperationCanceledException from the token.
            // Cancellation therefore returns an inconclusive result with the exception message in
            // Raw instead of propagating.
            _logger.LogError(ex, "Moamalat FilterTransactions failed for {Reference}", merchantReference);
            result.Raw = ex.Message;
        }

        return result;
    }

    /// <summary>
    /// A real response carries a <c>Transactions</c> collection (array or null); any other
    /// shape is treated as an error body rather than a list of transactions.
    /// </summary>
    private static bool TryReadTransactions(string raw)
    {
        // Empty or whitespace-only bodies count as error bodies.
        if (string.IsNullOrWhiteSpace(raw)) return false;

        try
        {
            using var document = JsonDocument.Parse(raw);
            // Example: {"Transactions":null} and {"Transactions":[]} both pass; an object without
            // that property, or a top-level array, fails.
            return document.RootElement.ValueKind == JsonValueKind.Object
                && document.RootElement.TryGetProperty("Transactions", out var tx)
                && (tx.ValueKind == JsonValueKind.Array || tx.ValueKind == JsonValueKind.Null);
        }
        catch (JsonException)
        {
            // Malformed JSON is reported as an error body rather than thrown.
            return false;
        }
    }

    /// <summary>
    /// Reads the transactions whose merchant reference matches, wherever they sit in the
    /// returned payload, stopping at the first approved one.
    /// </summary>
    private static void Populate(MoamalatStatusModel result, string raw)
    {
        // The body is parsed a second time; TryReadTransactions has already confirmed it is valid
        // JSON of the expected shape.
        using var document = JsonDocument.Parse(raw);
        // Every element in the payload is visited, not only the Transactions array, so a
        // transaction object nested anywhere is considered.
        foreach (var element in Descend(document.RootElement))
        {
            // Only objects that carry a Status property are treated as transactions.
            if (element.ValueKind != JsonValueKind.Object
                || !element.TryGetProperty("Status", out var status))
            {
                continue;
            }

            // References must match exactly and case-sensitively; an object without
            // MerchantReference yields null and is skipped.
            if (!string.Equals(Text(element, "MerchantReference"), result.MerchantReference,
                    StringComparison.Ordinal))
            {
                continue;
            }

            // Each match overwrites the previous one's fields, so without an approved entry the
            // last match wins. Example: statuses Declined, Approved, Declined in document order
            // leave Approved. Declined then Pending leave Pending with IsApproved false.
            result.Status = status.GetString();
            // The first property name is preferred; the second is used only when the first is
            // missing or JSON null.
            result.SystemReference = Text(element, "STAN") ?? Text(element, "SystemReference");
            result.NetworkReference = Text(element, "RRN") ?? Text(element, "NetworkReference");
            result.Amount = Text(element, "Amnt") ?? Text(element, "AmountTrxn");
            result.PaidThrough = Text(element, "CardType") ?? Text(element, "PaidThrough");
            result.IsApproved = string.Equals(result.Status, "Approved", StringComparison.OrdinalIgnoreCase);
            if (result.IsApproved) return;
        }
    }

    /// <summary>
    /// Yields the element and every descendant.
    /// </summary>
    private static IEnumerable<JsonElement> Descend(JsonElement element)
    {
        // Pre-order traversal: a parent comes before its children, and children come in document
        // order. This fixes which match Populate sees first.
        yield return element;
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                foreach (var property in element.EnumerateObject())
                    foreach (var nested in Descend(property.Value))
                        yield return nested;
                break;
            case JsonValueKind.Array:
                foreach (var nested in element.EnumerateArray())
                    foreach (var inner in Descend(nested))
                        yield return inner;
                break;
        }
    }

    private static string? Text(JsonElement element, string name)
    {
        // Missing and null properties give null, and strings come back unquoted. Numbers and other
        // kinds come back as raw JSON text, so 1500 becomes "1500".
        return element.TryGetProperty(name, out var value) && value.ValueKind != JsonValueKind.Null
            ? (value.ValueKind == JsonValueKind.String ? value.GetString() : value.ToString())
            : null;
    }

    private string Sign(IReadOnlyDictionary<string, string> fields)
    {
        // Both requests sign through here, so they share one key and one signing routine.
        return MoamalatSignature.Compute(_options.SecureKey, fields);
    }

    private static string ToMinorUnits(decimal amount)
    {
        return MoamalatSignature.ToMinorUnits(amount);
    }
}

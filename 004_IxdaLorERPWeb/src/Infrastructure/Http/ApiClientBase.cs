using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Web.Contracts.Auth;
using IxdaLor.ERP.Web.Infrastructure.Auth;

namespace IxdaLor.ERP.Web.Infrastructure.Http;

/// <summary>
/// The single point where every outbound API call is shaped.
/// It serializes/deserializes, attaches the bearer token as a session concern, and—critically—
/// maps the backend's <see cref="ResponseState"/> onto the typed results the
/// modules consume, so no module ever branches on HTTP status or an exception. A 401 raises
/// the session-expired notification; client and server keep mirroring ResponseState by name.
/// </summary>
public abstract class ApiClientBase
{
    // The access token is short-lived, so a token about to expire is renewed before
    // the call rather than failing the user's request. The margin absorbs clock skew and
    // the in-flight latency; an unrenewable session still ends at the forced login below.
    private static readonly TimeSpan RenewalMargin = TimeSpan.FromSeconds(60);

    /// <summary>Options matching the API's camelCase wire contract.</summary>
    protected static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web)
    {
        IncludeFields = true
    };

    private readonly TokenStore _tokenStore;

    protected ApiClientBase(HttpClient http, TokenStore tokenStore)
    {
        _tokenStore = tokenStore;
        Http = http;
    }

    protected HttpClient Http { get; }

    /// <summary>
    /// Sends a request, attaching the token, and maps every outcome to an <see cref="ApiResult{T}"/>.
    /// A network failure or timeout never escapes: it becomes a Fail. When the access token is
    /// near expiry the refresh token renews it first; a 401 that survives renewal raises the
    /// session-expired notification.
    /// <paramref name="renew"/> is false only on the renewal call itself; <paramref name="auth"/>
    /// false sends no token and renews nothing (sign-in and sign-out).
    /// </summary>
    protected async Task<ApiResult<T>> SendAsync<T>(
        HttpRequestMessage request,
        CancellationToken ct = default,
        bool renew = true,
        bool auth = true)
    {
        await _tokenStore.EnsureLoadedAsync();

        // renew is false on the renewal call itself, so a refresh never triggers another refresh;
        // without a refresh token there is nothing to renew with.
        var canRenew = auth && renew && CanRenew;
        if (canRenew && JwtParser.IsExpiringWithin(_tokenStore.Token, RenewalMargin))
            await TryRenewAsync(_tokenStore.Token, ct);

        if (auth)
            ApplyAuthorization(request);
        // The copy is taken before sending because HttpClient may dispose the request content once
        // sent. It is null when renewal is off or the body cannot be read, and then a 401 is
        // returned as it is.
        var retryCopy = canRenew ? await TryCloneAsync(request) : null;

        HttpResponseMessage res;
        try
        {
            res = await Http.SendAsync(request, ct);

            // Stale tokens can still race renewal: one silent retry with the freshly
            // issued access token before the session is declared dead.
            if (res.StatusCode == HttpStatusCode.Unauthorized && retryCopy != null)
            {
                // The token actually sent is passed as the stale one, so if a parallel call
                // already renewed it, TryRenewAsync returns true without a second refresh
                // round-trip.
                if (await TryRenewAsync(AuthorizationOf(request), ct))
                {
                    // The copy still carries the old Authorization header, so the current token
                    // must be applied again before it is re-sent.
                    ApplyAuthorization(retryCopy);
                    res = await Http.SendAsync(retryCopy, ct);
                }
            }
        }
        catch (HttpRequestException)
        {
            return ApiResult<T>.Fail("تعذّر الاتصال بالخادم", ResponseState.Unavailable);
        }
        catch (TaskCanceledException)
        {
            // HttpClient reports its timeout as TaskCanceledException, and so does a cancelled ct;
            // both end up as this timeout Fail.
            return ApiResult<T>.Fail("انتهت مهلة الطلب", ResponseState.Unavailable);
        }

        // Reached only if the retry also got 401, or no retry was possible. A call sent without a
        // token has no session to expire.
        if (auth && res.StatusCode == HttpStatusCode.Unauthorized)
            _tokenStore.NotifySessionExpired();
        // Checked on every response, success or not, so the forced change is noticed on any call.
        if (res.Headers.Contains("X-Must-Change-Password"))
            _tokenStore.NotifyMustChangePassword();

        return await ReadResultAsync<T>(res, ct);
    }

    private bool CanRenew => !string.IsNullOrEmpty(_tokenStore.RefreshToken);

    private void ApplyAuthorization(HttpRequestMessage request)
    {
        // With an empty token the header is cleared, so a token left on a reused request never
        // goes out again.
        request.Headers.Authorization = string.IsNullOrEmpty(_tokenStore.Token)
            ? null
            : new AuthenticationHeaderValue("Bearer", _tokenStore.Token);
    }

    private static string? AuthorizationOf(HttpRequestMessage request)
        => request.Headers.Authorization?.Parameter;

    /// <summary>
    /// Renews the access token through the refresh token, single-flighted on
    /// <see cref="TokenStore.RefreshLock"/>: when the token no longer matches
    /// <paramref name="staleToken"/> a sibling call has already re-issued, so the
    /// freshness check returns true and no second round-trip is made. Returns false when
    /// renewal is impossible; a refresh the server definitively rejects ends the session.
    /// </summary>
    protected async Task<bool> TryRenewAsync(string? staleToken, CancellationToken ct)
    {
        // Waits with ct, so a cancelled wait throws before the try and Release is never reached
        // for a lock that was not taken.
        await _tokenStore.RefreshLock.WaitAsync(ct);
        try
        {
            // If the token is not the one the caller saw, another call already replaced it (or
            // cleared it, as null differs too); true then means "retry", not "renewed by this
            // call".
            if (_tokenStore.Token != staleToken)
                return true;
            var refresh = _tokenStore.RefreshToken;
            if (string.IsNullOrEmpty(refresh))
                return false;

            var res = await Http.PostAsync("api/Auth/refresh", JsonContent.Create(new { RefreshToken = refresh }, options: Json), ct);

            // Only a definitive 401 ends the session: a transient error (the API briefly down
            // or timing out) must not sign the user out—the refresh token may well still be
            // valid, and the call simply goes out with the near-expired access token.
            if (!res.IsSuccessStatusCode)
            {
                if (res.StatusCode == HttpStatusCode.Unauthorized)
                    await _tokenStore.ClearAsync();
                return false;
            }

            var envelope = await res.Content.ReadFromJsonAsync<ApiResponse<LoginResult>>(Json, ct);
            // A 2xx without a valid envelope or token is a failed renewal, and the tokens stay as
            // they were.
            if (envelope?.IsValid != true || string.IsNullOrEmpty(envelope.Model?.Token))
                return false;

            await _tokenStore.SetAsync(envelope.Model!.Token, envelope.Model.RefreshToken);
            return true;
        }
        catch (Exception ex) when (ex is HttpRequestException or TaskCanceledException or JsonException)
        {
            return false;
        }
        finally
        {
            _tokenStore.RefreshLock.Release();
        }
    }

    /// <summary>Copies method, URI and headers so a 401-triggered retry can be re-sent with a fresh token.</summary>
    private static async Task<HttpRequestMessage?> TryCloneAsync(HttpRequestMessage request)
    {
        try
        {
            var clone = new HttpRequestMessage(request.Method, request.RequestUri);
            foreach (var header in request.Headers)
                clone.Headers.TryAddWithoutValidation(header.Key, header.Value);
            if (request.Content != null)
            {
                // The body is buffered into bytes so the clone has content that can be sent again.
                var body = new ByteArrayContent(await request.Content.ReadAsByteArrayAsync());
                foreach (var header in request.Content.Headers)
                    body.Headers.TryAddWithoutValidation(header.Key, header.Value);
                clone.Content = body;
            }
            return clone;
        }
        catch
        {
            return null; // Streamed/unreadable bodies cannot be replayed; the 401 surfaces as-is.
        }
    }

    private static async Task<ApiResult<T>> ReadResultAsync<T>(HttpResponseMessage res, CancellationToken ct)
    {
        ApiResponse<T>? body = null;
        try
        {
            // Null length covers chunked responses whose size is unknown; only a body declared as
            // 0 bytes is skipped, so a 204 on its own falls through to status mapping.
            if (res.Content.Headers.ContentLength is null or > 0)
                body = await res.Content.ReadFromJsonAsync<ApiResponse<T>>(Json, ct);
        }
        catch (JsonException)
        {
            // Non-envelope body (e.g. a bare 404/500): fall through to the status mapping below.
        }

        if (body != null)
        {
            if (body.IsValid)
                return ApiResult<T>.Ok(body.Model!);

            // Keyed Errors win; otherwise Details are grouped by field, with a null field under
            // the "" key. For example, two details for "Name" become Name → [msg1, msg2].
            var fieldErrors = body.Errors is { Count: > 0 }
                ? body.Errors
                : body.Details?
                      .GroupBy(d => d.Field ?? string.Empty)
                      .ToDictionary(g => g.Key, g => g.Select(d => d.Message ?? string.Empty).ToArray());
            // An envelope with no state takes it from the HTTP status; an unknown status here
            // counts as BadRequest, because the server did answer with an envelope.
            var state = body.State != ResponseState.NoState
                ? body.State
                : res.StatusCode switch
                {
                    HttpStatusCode.Unauthorized => ResponseState.Unauthorized,
                    HttpStatusCode.Forbidden => ResponseState.Forbidden,
                    HttpStatusCode.NotFound => ResponseState.NotFound,
                    HttpStatusCode.Conflict => ResponseState.Conflict,
                    _ => ResponseState.BadRequest
                };
            return ApiResult<T>.Fail(body.Message ?? StateText(state), state, fieldErrors);
        }

        // With no envelope, an unmapped status (for example 500 or 502) counts as Unavailable.
        var mapped = res.StatusCode switch
        {
            HttpStatusCode.Unauthorized => ResponseState.Unauthorized,
            HttpStatusCode.Forbidden => ResponseState.Forbidden,
            HttpStatusCode.NotFound => ResponseState.NotFound,
            HttpStatusCode.Conflict => ResponseState.Conflict,
            _ => ResponseState.Unavailable
        };
        return ApiResult<T>.Fail(StateText(mapped), mapped);
    }

    private static string StateText(ResponseState state) => state switch
    {
        ResponseState.Unauthorized => "انتهت الجلسة، يُرجى تسجيل الدخول",
        ResponseState.Forbidden => "ليست لديك الصلاحية لإتمام العملية",
        ResponseState.NotFound => "العنصر غير موجود",
        ResponseState.Conflict => "تعارض في البيانات، يُرجى المحاولة مجدداً",
        _ => "تعذّر تنفيذ العملية"
    };

    /// <summary>
    /// Creates a fresh JSON content for a request. Must be called per attempt because a
    /// 401-triggered retry re-sends the request and an HttpContent instance is single-use.
    /// </summary>
    protected HttpContent JsonBody<TBody>(TBody value)
        => JsonContent.Create(value, options: Json);
}

using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Web.Infrastructure.Http;

/// <summary>
/// The single result type of the web layer: every API call returns either a
/// value or a <see cref="ResponseState"/>-shaped failure. Modules branch on State; they never
/// inspect status codes or catch transport exceptions—the transport maps the backend envelope
/// onto this type exactly once, in <see cref="ApiClientBase"/>.
/// </summary>
public readonly record struct ApiResult<T>(
    bool IsSuccess,
    T? Value,
    string? Error,
    ResponseState State,
    IReadOnlyDictionary<string, string[]>? FieldErrors)
{
    /// <summary>
    /// Success always carries NoState, so callers can tell success from failure by State alone.
    /// </summary>
    public static ApiResult<T> Ok(T value)
        => new(true, value, null, ResponseState.NoState, null);

    /// <summary>
    /// Value is always default on failure; callers must check IsSuccess before reading Value.
    /// </summary>
    public static ApiResult<T> Fail(
        string error,
        ResponseState state,
        IReadOnlyDictionary<string, string[]>? fieldErrors = null)
        => new(false, default, error, state, fieldErrors);
}

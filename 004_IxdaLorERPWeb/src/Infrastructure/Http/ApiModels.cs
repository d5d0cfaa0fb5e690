namespace IxdaLor.ERP.Web.Infrastructure.Http;

using IxdaLor.ERP.Core.Shared;

/// <summary>
/// Wire model of the backend's ResponseModel&lt;T&gt; envelope. Client and server agree by
/// name through the published contract; lists map to arrays on the wire.
/// </summary>
public sealed class ApiResponse<T>
{
    public T? Model { get; set; }

    public string? Message { get; set; }

    public bool IsValid { get; set; }

    /// <summary>
    /// An envelope that carries no state reads as NoState, not as Valid (zero).
    /// </summary>
    public ResponseState State { get; set; } = ResponseState.NoState;

    /// <summary>
    /// Preferred over Details when both are present and Errors is not empty.
    /// </summary>
    public Dictionary<string, string[]>? Errors { get; set; }

    public int? StatusCode { get; set; }

    public List<ErrorDetailDto>? Details { get; set; }
}

public sealed class ErrorDetailDto
{
    public string? Field { get; set; }

    public string? Message { get; set; }
}

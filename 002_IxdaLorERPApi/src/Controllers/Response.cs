using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace IxdaLor.ERP.Api.Controllers;

/// <summary>
/// Represents common language runtime (CLR) type specific HTTP responses.
/// </summary>
public sealed class Response<TValue> : IConvertToActionResult
{
    private const int DefaultStatusCode = StatusCodes.Status200OK;

    /// <summary>
    /// Creates a new instance of <see cref="Response{T}"/> with the given <paramref name="value"/>.
    /// </summary>
    /// <param name="value">The underlying CLR type result value.</param>
    public Response(TValue value)
    {
        // As with ActionResult<T>, a TValue that is itself an action result is refused, so a
        // result is never serialized as a body value.
        if (typeof(IActionResult).IsAssignableFrom(typeof(TValue)))
            throw new ArgumentException("error");

        Value = value;
        Data = value;
    }

    /// <summary>
    /// Creates a new instance of <see cref="Response{T}"/> with the given
    /// <paramref name="result"/>.
    /// </summary>
    /// <param name="result">The underlying action result.</param>
    public Response(ActionResult result)
    {
        if (typeof(IActionResult).IsAssignableFrom(typeof(TValue)))
            throw new ArgumentException("error");

        Result = result ?? throw new ArgumentNullException(nameof(result));
    }
    private ActionResult? Result { get; }

    private TValue? Value { get; }
    public TValue? Data { get; }
    public string Message { get; }


    /// <summary>
    /// Operator that validates <see cref="Response{TValue}"/> against <typeparamref name="TValue"/>.
    /// </summary>
    /// <param name="value">The value of <typeparamref name="TValue"/> entity.</param>
    public static implicit operator Response<TValue>(TValue value)
        => new Response<TValue>(value);

    /// <summary>
    /// Operator that validates <see cref="Response{TValue}"/> against <see cref="ActionResult"/>.
    /// </summary>
    /// <param name="result">The Http action result.</param>
    public static implicit operator Response<TValue>(ActionResult result)
        => new Response<TValue>(result);

    /// <summary>
    /// A value is wrapped in a plain ObjectResult that, unlike Convert, sets neither a status code
    /// nor a declared type.
    /// </summary>
    public static implicit operator Response(Response<TValue> result)
        => new Response(result.Result ?? new ObjectResult(result.Value));


    IActionResult IConvertToActionResult.Convert()
    {
        // A wrapped ActionResult takes precedence over any value.
        if (Result is not null)
            return Result;

        // A ProblemDetails value with Status 404 is sent as 404. Any other value is sent as 200.
        var statusCode = Value is ProblemDetails problemDetails && problemDetails.Status.HasValue
            ? problemDetails.Status.Value
            : DefaultStatusCode;

        return new ObjectResult(Value)
        {
            DeclaredType = typeof(TValue),
            StatusCode = statusCode
        };
    }
}

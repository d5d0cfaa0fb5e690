/*
 * Catches any exception thrown further down the request pipeline and turns it into a JSON error
 * body, with a status code picked from the exception's type. InvokeAsync wraps the rest of the
 * pipeline. HandleExceptionAsync maps the exception, logs it and writes an ErrorResponse, with
 * ErrorDetail entries for per-field messages.
 */
using System.Text.Json;

namespace IxdaLor.ERP.Api.Middleware;

public class ExceptionHandlingMiddleware
{
    private readonly RequestDelegate _next;
    private readonly ILogger<ExceptionHandlingMiddleware> _logger;

    public ExceptionHandlingMiddleware(RequestDelegate next, ILogger<ExceptionHandlingMiddleware> logger)
    {
        _next = next;
        _logger = logger;
    }

    public async Task InvokeAsync(HttpContext context)
    {
        try
        {
            // Everything registered after this middleware runs inside this call, so exceptions
            // from those later components arrive in the catch block below.
            await _next(context);
        }
        catch (Exception ex)
        {
            await HandleExceptionAsync(context, ex);
        }
    }

    private async Task HandleExceptionAsync(HttpContext context, Exception exception)
    {
        var response = context.Response;
        response.ContentType = "application/json";

        // TraceIdentifier lets a client's error report be matched to the server log entry.
        // Timestamp is local server time.
        var errorResponse = new ErrorResponse
        {
            TraceId = context.TraceIdentifier,
            Timestamp = DateTime.Now
        };

        // Cases are tried top to bottom and the first match wins. Derived types therefore land in
        // their base case: ArgumentNullException and ArgumentOutOfRangeException go to
        // ArgumentException, ObjectDisposedException goes to InvalidOperationException, and any
        // other type falls through to 500.
        switch (exception)
        {
            case FluentValidation.ValidationException validationEx:
                response.StatusCode = StatusCodes.Status400BadRequest;
                errorResponse.StatusCode = response.StatusCode;
                errorResponse.Message = "خطأ في التحقق من صحة البيانات";
                // One detail is added per failed rule, keyed by the property name the validator
                // reported, so a property with two failed rules yields two entries.
                errorResponse.Details = validationEx.Errors.Select(e => new ErrorDetail
                {
                    Field = e.PropertyName,
                    Message = e.ErrorMessage
                }).ToList();
                break;

            case UnauthorizedAccessException:
                response.StatusCode = StatusCodes.Status401Unauthorized;
                errorResponse.StatusCode = response.StatusCode;
                errorResponse.Message = "غير مصرح لك بالوصول لهذا المورد";
                break;

            case ArgumentException argEx:
                response.StatusCode = StatusCodes.Status400BadRequest;
                errorResponse.StatusCode = response.StatusCode;
                errorResponse.Message = "بيانات غير صحيحة";
                // The exception's own message is sent to the client unchanged, under the fixed
                // field name "Parameter".
                errorResponse.Details = new List<ErrorDetail>
                {
                    new ErrorDetail { Field = "Parameter", Message = argEx.Message }
                };
                break;

            case InvalidOperationException invalidOpEx:
                response.StatusCode = StatusCodes.Status400BadRequest;
                errorResponse.StatusCode = response.StatusCode;
                errorResponse.Message = "عملية غير صحيحة";
                errorResponse.Details = new List<ErrorDetail>
                {
                    new ErrorDetail { Field = "Operation", Message = invalidOpEx.Message }
                };
                break;

            case TimeoutException:
                response.StatusCode = StatusCodes.Status408RequestTimeout;
                errorResponse.StatusCode = response.StatusCode;
                errorResponse.Message = "انتهت مهلة الطلب";
                break;

            // Anything not matched above becomes a 500 and is logged at Error here with its
            // message.
            default:
                response.StatusCode = StatusCodes.Status500InternalServerError;
                errorResponse.StatusCode = response.StatusCode;
                errorResponse.Message = "حدث خطأ داخلي في الخادم";
                _logger.LogError(exception, "Unhandled exception occurred: {Message}", exception.Message);
                break;
        }

        // Log the error
        _logger.Log(
            response.StatusCode >= 500 ? LogLevel.Error : LogLevel.Warning,
            exception,
            "HTTP {StatusCode} - {Message}",
            response.StatusCode,
            errorResponse.Message);

        // Write response
        var jsonResponse = JsonSerializer.Serialize(errorResponse, new JsonSerializerOptions
        {
            PropertyNamingPolicy = JsonNamingPolicy.CamelCase
        });

        // Serialized with camelCase names, so clients see statusCode, message, traceId, timestamp
        // and details. Details is written as null when the matched case set none.
        await response.WriteAsync(jsonResponse);
    }
}

public class ErrorResponse
{
    public int StatusCode { get; set; }
    public string Message { get; set; } = string.Empty;
    public string TraceId { get; set; } = string.Empty;
    public DateTime Timestamp { get; set; }
    /// <summary>
    /// Set only by the validation, argument and invalid-operation cases.
    /// </summary>
    public List<ErrorDetail>? Details { get; set; }
}

public class ErrorDetail
{
    public string Field { get; set; } = string.Empty;
    public string Message { get; set; } = string.Empty;
}

using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Infrastructure;

namespace IxdaLor.ERP.Api.Controllers;

/// <summary>
/// Lets an action return any ActionResult as Response, passed to MVC unchanged. A null result is
/// rejected at construction.
/// </summary>
public sealed class Response : IConvertToActionResult
{
    /// <summary>
    /// Creates a new instance of <see cref="Response"/> with the given <paramref name="result"/>.
    /// </summary>
    /// <param name="result">The underlying action result.</param>
    public Response(ActionResult result)
    {
        Result = result ?? throw new ArgumentNullException(nameof(result));
    }

    private ActionResult Result { get; }

    public string Message { get; }
    public static implicit operator Response(ActionResult result)
         => new Response(result);

    IActionResult IConvertToActionResult.Convert() => Result;
}

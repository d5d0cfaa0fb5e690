using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace IxdaLor.ERP.Api.Controllers;

/// <summary>
/// Base of the Api's controllers: every action needs a signed-in caller unless it is marked
/// [AllowAnonymous].
/// </summary>
[Authorize]
public abstract class ApiController : ControllerBase
{
}

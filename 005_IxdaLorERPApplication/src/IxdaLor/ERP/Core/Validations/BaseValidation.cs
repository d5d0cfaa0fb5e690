/*
 * Base for permission checks. IsCorrectAsync passes any call not flagged as coming from a
 * controller. For controller calls it fails unauthenticated users as Unauthorized and
 * authenticated users lacking the permission as Forbidden, and stores that failure in Response.
 */
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Validations;

public abstract class BaseValidation
{
    protected SharesValidation Validator { get; } = new();
    private readonly ICurrentUser _user;

    /// <summary>
    /// Leaves _user null, so IsCorrectAsync must then only be called with fromController false.
    /// </summary>
    public BaseValidation()
    {

    }

    public BaseValidation(ICurrentUser user)
    {
        _user = user;
    }

    /// <summary>
    /// Stays unset unless a check fails.
    /// </summary>
    public Response Response { get; protected set; }

    public virtual Task<bool> IsCorrectAsync(EnumPermission permission, bool fromController = false)
    {
        if (!fromController)
            return Task.FromResult(true);

        var state = !_user.IsAuthenticated || !_user.HasPermission(permission)
            ? (!_user.IsAuthenticated ? ResponseState.Unauthorized : ResponseState.Forbidden)
            : ResponseState.Valid;

        if (state != ResponseState.Valid)
        {
            Response = Response.Fail(state);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }
}

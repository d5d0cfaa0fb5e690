/*
 * Shared base for the business classes. It copies the unit of work, the current user and two
 * guards out of ApplicationParameters, and it offers one combined precondition check for write
 * operations.
 */
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business;

public abstract class Business
{
    /// <summary>
    /// Leaves every property at null!. The get-only properties stay null, and only UnitOfWork can
    /// be assigned later.
    /// </summary>
    public Business()
    {
    }

    public Business(ApplicationParameters parameters)
    {
        UnitOfWork = parameters.UnitOfWork;
        CurrentUser = parameters.CurrentUser;
        WriteGuard = parameters.WriteGuard;
        DateGuard = parameters.DateGuard;
    }

    public IUnitOfWork UnitOfWork { get; set; } = null!;

    public ICurrentUser CurrentUser { get; } = null!;

    protected IDepartmentWriteGuard WriteGuard { get; } = null!;

    protected IDateGuard DateGuard { get; } = null!;

    /// <summary>
    /// Checks run in a fixed order: permission, then the financial write guard, then the date
    /// guard, which runs only when a date is supplied. The first failure is returned, and null
    /// means every check passed.
    /// </summary>
    protected async Task<Response?> EnsurePreconditionsAsync(IxdaLor.ERP.Core.EnumPermission permission, DateTime? date = null)
    {
        if (!CurrentUser.HasPermission(permission))
        {
            return Response.Fail(ResponseState.Forbidden);
        }

        if (!WriteGuard.CanPerformFinancialOperation(out var earlyReturn))
        {
            return earlyReturn;
        }

        if (date.HasValue)
        {
            var dateError = await DateGuard.ValidateAsync(date.Value);
            if (dateError is not null)
            {
                return dateError;
            }
        }

        return null;
    }
}

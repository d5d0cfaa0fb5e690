/*
 * Holds the unit of work from the application parameters and passes the current user to
 * BaseValidation, but declares no checks of its own.
 */
using IxdaLor.ERP.Core.Validations;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.IRepositories;

namespace IxdaLor.ERP.Application.Validations.ItemNearFinishs
{
    public class ItemNearFinishValidation(ApplicationParameters parameters) : BaseValidation(parameters.CurrentUser)
    {
        readonly IUnitOfWork _unitOfWork = parameters.UnitOfWork;
    }
}

using MediatR;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Business.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Queries.GetVouchers;

public class GetVouchersQueryHandler(IUnitOfWork unitOfWork,
                                     ICurrentUser currentUser, IMediator mediator) :
    IQueryHandler<GetVouchersQuery, IEnumerable<OutputModel>>
{
    private readonly IUnitOfWork _unitOfWork = unitOfWork;
    private readonly ICurrentUser _currentUser = currentUser;
    private readonly IMediator _mediator = mediator;

    public Task<Response<IEnumerable<OutputModel>>> Handle(GetVouchersQuery request, CancellationToken cancellationToken)
    {
        // Parameters are assembled per request from the injected unit of work, user and mediator,
        // so the business object sees this request's user.
        ApplicationParameters parameters = new(_unitOfWork, _currentUser, _mediator);

        VoucherBusiness business = new(parameters);

        // The business task is returned directly rather than awaited here.
        return business.IndexAsync(request.Type, request.Filter);
    }
}

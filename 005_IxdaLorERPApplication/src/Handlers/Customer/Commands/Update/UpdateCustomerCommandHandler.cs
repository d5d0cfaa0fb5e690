/*
 * Edits an existing customer and, when needed, its ledger account, after checking the edit
 * permission. An account numbered "1030100001" is refused. The account changes only if its name or
 * active flag differs from the input, and only then is an account event published. The customer is
 * always modified and always gets an updated event. Both events carry the name from before the
 * edit and the entity's NextSequence, and one CompleteAsync saves the changes.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Extensions.Customers;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Customer.Commands.Update
{
    public class UpdateCustomerCommandHandler : ICommandHandler<UpdateCustomerCommand, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public UpdateCustomerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        public async Task<Response<OutputModel>> Handle(UpdateCustomerCommand request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.EditCustomer))
                return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);

            var customerResult = await _unitOfWork.Customers.FindAsync(request.Id, true);

            if (customerResult is null)
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.CustomerNotFound);

            // This fixed number has the form the create handler gives to counter 1 under "10301"
            // ("10301" + "00001"). Such a customer cannot be edited.
            if (customerResult.Account.Number == "1030100001")
                return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.CanotEditCashCustomer);

            // The name is captured before any Modify call, so both updated DTOs can carry the
            // previous name next to the new one.
            var oldAccountName = customerResult.Account.Name;

            // When neither value differs, the account is left untouched and its sequence does not
            // advance.
            if (customerResult.Account.Name != request.Input.Name || customerResult.Account.IsActive != request.Input.IsActive)
            {
                customerResult.Account.Modify(request.Input.Name, request.Input.IsActive);

                // نشر الحدث فقط عند حدوث تعديل على حساب الزبون
                await _eventPublisher.PublishAsync(
                    customerResult.Account.ToUpdatedDto(oldAccountName),
                    customerResult.Account.Id,
                    customerResult.Account.NextSequence(),
                    cancellationToken);
            }

            // The customer's fields are replaced from the input on every call. The current user is
            // recorded as the editor.
            customerResult.Modify(request.Input.AllowedValue, request.Input.MaximumPaymentPeriod, request.Input.Number,
                request.Input.PhoneNumber, request.Input.IsVIP, request.Input.IsCompletedData, request.Input.Email,
                request.Input.Note, request.Input.StartDate, _currentUser.Id, request.Input.SecondPhoneNumber, priceLevel: request.Input.PriceLevel);

            // نشر الحدث مع رقم التسلسل
            await _eventPublisher.PublishAsync(
                customerResult.ToUpdatedDto(oldAccountName),
                customerResult.Id,
                customerResult.NextSequence(),
                cancellationToken);

            await _unitOfWork.CompleteAsync();

            return Response.SuccessEdit(customerResult.ToModel());
        }
    }
}

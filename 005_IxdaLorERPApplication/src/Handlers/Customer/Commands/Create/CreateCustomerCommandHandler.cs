/*
 * Creates a customer together with its own ledger account, after checking permission and a current
 * branch. The account number is derived from the account-tree node numbered "10301": the parent
 * number plus a five-digit, zero-padded counter. Both new entities are queued through the unit of
 * work. Each one gets a "created" event with sequence 1, and its stored sequence is then set to 1
 * so later update and delete events continue from there. The branch link is set before the
 * customer event is built. A single CompleteAsync at the end saves everything.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.Dtos.Send.Accounts.V1;
using IxdaLor.ERP.Application.Dtos.Send.Customers.V1;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.Customers;
using IxdaLor.ERP.Core.Extensions.Customers;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.Customers;
using IxdaLor.ERP.Core.Models.Customer;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Customer.Commands.Create
{
    public class CreateCustomerCommandHandler : ICommandHandler<CreateCustomerCommand, OutputModel>
    {
        private readonly IUnitOfWork _unitOfWork;
        private readonly ICurrentUser _currentUser;
        private readonly IEventPublisher _eventPublisher;

        public CreateCustomerCommandHandler(IUnitOfWork unitOfWork, ICurrentUser currentUser, IEventPublisher eventPublisher)
        {
            _unitOfWork = unitOfWork;
            _currentUser = currentUser;
            _eventPublisher = eventPublisher;
        }

        /// <summary>
        /// Each guard returns a failed Response instead of throwing. All guards run before anything
        /// is added to the unit of work, so a rejected request leaves nothing pending.
        /// </summary>
        public async Task<Response<OutputModel>> Handle(CreateCustomerCommand request, CancellationToken cancellationToken)
        {
            if (!_currentUser.HasPermission(EnumPermission.AddCustomer))
                return Response.Fail<OutputModel>(ResponseState.Forbidden, Messages.DontHavePermission);

            // The later CurrentBranchId.Value call relies on this check having passed.
            if (!_currentUser.CurrentBranchId.HasValue)
                return Response.Fail<OutputModel>(ResponseState.BadRequest, "لا فرع تشغيل محدَّد لإنشاء الزبون");

            var accountTree = await _unitOfWork.AccountsTrees.GetByNumberAsync("10301");

            if (accountTree is null)
                return Response.Fail<OutputModel>(ResponseState.NotFound, Messages.AccountsTreeNotFound);

            // The counter is the repository's value for the parent plus one. For example, a result
            // of 4 gives 5, and the account number becomes "10301" + "00005" = "1030100005".
            var numberAccountTree = await _unitOfWork.AccountsTrees.GetChildAccountNumbersAsync(accountTree.Id) + 1;

            // The counter is padded to five digits, so 99999 is the last number that fits.
            // Anything larger would make the account number longer.
            if (numberAccountTree > 99999)
                return Response.Fail<OutputModel>(ResponseState.BadRequest, Messages.AccountsTreeIsFull);

            // إنشاء رقم الحساب الجديد
            string accountNumber = accountTree.Number + numberAccountTree.ToString().PadLeft(5, '0');

            var baseCurrency = await _unitOfWork.Currencies.GetBaseCurrencyAsync();
            var account = new Account(request.Input.Name, accountNumber, AccountType.Customer,
                request.Input.IsActive, accountTree, baseCurrency: baseCurrency);

            // The customer wraps the account just built, and the current user's id is passed as
            // its creator. No separate add call is made for the account; it is reached through
            // this customer.
            var customerResult = new Core.Entities.Customers.Customer(account, CustomerType.Customer, request.Input.AllowedValue,
                request.Input.MaximumPaymentPeriod, request.Input.Number, request.Input.PhoneNumber,
                request.Input.IsVIP, request.Input.IsCompletedData, request.Input.Email, request.Input.Note,
                request.Input.StartDate, _currentUser.Id, request.Input.SecondPhoneNumber, priceLevel: request.Input.PriceLevel);

            await _unitOfWork.Customers.AddAsync(customerResult);

            // نشر حدث إنشاء الحساب
            await _eventPublisher.PublishAsync(
                account.ToCreatedDto(),
                account.Id,
                1, // الحدث الأول للحساب
                cancellationToken);

            // Ensure account sequence is set for subsequent updates to be processed
            account.SetSequence(1);

            // ربط الزبون بفرع التشغيل الحالي قبل الحفظ
            customerResult.SetDepartmentId(_currentUser.CurrentBranchId.Value);

            // نشر حدث إنشاء الزبون
            await _eventPublisher.PublishAsync(
                customerResult.ToCreatedDto(),
                customerResult.Id,
                1, // الحدث الأول للزبون
                cancellationToken);

            // Ensure customer sequence is set for subsequent updates to be processed
            customerResult.SetSequence(1);

            // Both events are published before this commit runs.
            await _unitOfWork.CompleteAsync();

            return Response.SuccessCreate(customerResult.ToModel());
        }
    }
}

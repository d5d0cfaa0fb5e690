using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using DetailInputModel = IxdaLor.ERP.Core.Models.SalesInvoiceDetail.InputModel;

namespace IxdaLor.ERP.Application.Handlers.Sales.Commands.CreateCartDraft;

/// <summary>
/// POS cart checkout. Uses the SAME create path as the draft-invoice screen
/// (<see cref="ISalesInvoiceBusiness.CreateUncertifiedAsync"/>) so the result is an
/// UNCERTIFIED invoice.
///
/// The draft is treated as fully UN-PAID: Type = Debt (Other), PaidValue = 0, and no
/// Payments list.
///
/// Per-line price + total are recomputed from the CURRENT persisted item-unit price;
/// a client-sent {Price,Total} is never trusted.
/// Idempotent on an optional client-generated ClientRequestId.
/// </summary>
public class CreateCartDraftCommandHandler(
    IUnitOfWork unitOfWork,
    ICurrentUser currentUser,
    ISalesInvoiceBusiness business
) : ICommandHandler<CreateCartDraftCommand, CartResultModel>
{
    /// <summary>
    /// Bounds a single checkout, so one request costs at most 50 item-unit lookups.
    /// </summary>
    private const int MaxCartLines = 50;
    /// <summary>
    /// This is public so callers can validate against the same limit.
    /// </summary>
    public const decimal MaxLineQuantity = 1_000_000m;

    public async Task<Response<CartResultModel>> Handle(
        CreateCartDraftCommand request,
        CancellationToken cancellationToken)
    {
        // Draft path: either sales permission is enough.
        if (!currentUser.HasPermission(EnumPermission.AddSalesInvoice) &&
            !currentUser.HasPermission(EnumPermission.AddSalesInvoice))
            return Response.Fail(ResponseState.Unauthorized);

        // Every line is validated before any database read, so a bad cart fails without touching
        // storage.
        var lines = request.Input.Lines;
        if (lines is null || lines.Count == 0)
            return Response.Fail(ResponseState.BadRequest, "السلة فارغة");
        if (lines.Count > MaxCartLines)
            return Response.Fail(ResponseState.BadRequest, $"السلة تتجاوز {MaxCartLines} سطراً");
        // Zero or negative quantities are rejected outright rather than being dropped from the
        // cart.
        if (lines.Any(l => l.Quantity <= 0))
            return Response.Fail(ResponseState.BadRequest, "كمية كل سطر يجب أن تكون أكبر من صفر");
        if (lines.Any(l => l.Quantity > MaxLineQuantity))
            return Response.Fail(ResponseState.BadRequest, $"كمية السطر تتجاوز الحدّ {MaxLineQuantity:N0}");

        // Idempotency: a repeated clientRequestId returns the earlier draft instead of
        // writing another.
        var clientRequestId = string.IsNullOrWhiteSpace(request.Input.ClientRequestId)
            ? null
            : request.Input.ClientRequestId.Trim();

        // The id is trimmed first, so " abc " and "abc" count as the same request.
        if (clientRequestId is not null)
        {
            var existing = await unitOfWork.SalesInvoices.FindByClientRequestIdAsync(clientRequestId);
            // A replay returns the stored draft, with its saved prices, even if unit prices have
            // changed since.
            if (existing is not null)
                return Response.Success(ToResult(existing, duplicate: true));
        }

        // Default inventory, falling back to the first inventory of the current branch.
        var inventory = await unitOfWork.Inventory.GetDefaultInventoryAsync();
        // The branch fallback only runs when the caller has a current branch. Without one, a
        // missing default inventory fails the request.
        if (inventory is null && currentUser.CurrentBranchId is { } branchId)
            inventory = await unitOfWork.Inventory.FindFirstByDepartmentAsync(branchId);
        if (inventory is null)
            return Response.Fail(ResponseState.BadRequest, Messages.InventoryNotFound);

        // Cash account, used as the payment-account reference of the draft.
        var cashAccount = await unitOfWork.Accounts.GetByNumberAsync("1030100001");
        // The whole checkout fails when this account is missing, because the draft needs a payment
        // account.
        if (cashAccount is null)
            return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);

        // Build the draft details, re-pricing every line from the server-side item-unit.
        var details = new List<DetailInputModel>();
        var resultLines = new List<CartResultLineModel>();
        decimal total = 0;

        // The first unknown item-unit aborts the whole cart. No partial draft is saved.
        foreach (var line in lines)
        {
            // The lookup is keyed on the {MeasureUnitId, ItemId} pair, so one item sold in two
            // units gives two separate lines.
            var itemUnit = await unitOfWork.ItemMeasureUnit
                .GetItemMeasureUnitByMeasureUnitIdItemId(line.MeasureUnitId, line.ItemId);
            if (itemUnit is null)
                return Response.Fail(ResponseState.NotFound, $"{Messages.ItemMeasureunitnotfound}{line.ItemId}");

            // Quantity is rounded to 3 places with decimal's default to-even rounding. For
            // example, 3.3333 becomes 3.333.
            var qty = decimal.Round(line.Quantity, 3);
            var price = itemUnit.Price;                      // server-side truth
            // Example: a price of 1.25 times 3.333 is 4.16625, which rounds to 4.166.
            var lineTotal = decimal.Round(price * qty, 3);
            // The invoice total is the sum of the already-rounded line totals, so it always
            // matches the lines returned.
            total += lineTotal;

            details.Add(new DetailInputModel
            {
                ItemId = line.ItemId,
                MeasureUnitId = line.MeasureUnitId,
                Quantity = qty,
                Price = price,
                TotalPrice = lineTotal,
                NetValue = lineTotal,
            });

            resultLines.Add(new CartResultLineModel
            {
                ItemId = line.ItemId,
                MeasureUnitId = line.MeasureUnitId,
                Quantity = qty,
                Price = price,
                Total = lineTotal,
            });
        }

        // Fully un-paid draft: Debt (Other), PaidValue 0, no Payments. The customer is
        // carried as a stub keyed to the same account.
        var input = new InputModel
        {
            Type = PaymentType.Delayed,
            Date = DateTime.Now,
            Note = request.Input.Note,
            ClientRequestId = clientRequestId,
            TotalValue = total,
            NetValue = total,
            PaidValue = 0m,
            PaymentAccountId = cashAccount.Id,
            TargetAccount = new IxdaLor.ERP.Core.Models.AccountingModels.AccountModels.CustomerAccountModel
            {
                AccountId = cashAccount.Id,
            },
            InventoryId = inventory.Id,
            UserId = currentUser.Id,
            InvoiceDetails = details,
        };

        // ClientRequestId travels with the input, so the stored draft can be found on a later
        // replay.
        var response = await business.CreateUncertifiedAsync(input);

        // The business-layer failure state and message are passed through unchanged.
        if (!response.IsValid)
            return Response.Fail(response.State, response.Message);

        // Duplicate is left at its default here, because only the replay path sets it.
        return Response.Success(new CartResultModel
        {
            Number = response.Model.Key,   // <int, Guid>: key = number
            Id = response.Model.Value,     // Guid = draft invoice id
            Total = total,
            Lines = resultLines,
        });
    }

    /// <summary>
    /// Rebuilds the checkout result from an already-saved draft, so a replayed cart returns
    /// the same invoice number and id the original request did.
    /// </summary>
    private static CartResultModel ToResult(
        Core.Entities.SalesInvoices.SalesInvoice invoice, bool duplicate) => new()
    {
        Number = invoice.Number,
        Id = invoice.Id,
        Duplicate = duplicate,
        Total = invoice.NetValue,
        Lines = invoice.SalesInvoiceDetails.Select(d => new CartResultLineModel
        {
            ItemId = d.ItemMeasureUnit.ItemId,
            MeasureUnitId = d.ItemMeasureUnit.MeasureUnitId,
            Quantity = d.Quantity,
            Price = d.Price,
            Total = d.TotalPrice,
        }).ToList(),
    };
}

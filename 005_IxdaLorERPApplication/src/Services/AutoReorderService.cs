/*
 * Drafts uncertified purchase invoices for items that a given sales invoice has left at or below
 * their minimum quantity. CheckAndCreateDraftsForSaleAsync first passes a chain of gates: activity
 * capability, settings flag, suspense account, current branch, and an invoice with an inventory.
 * It then reads the currency, multiplier and pricing settings once. Next it walks each distinct
 * sold item, building a single-line draft for those that qualify and handing it to
 * PurchaseInvoiceBusiness. All reads go through the unit of work, and the return value is the
 * number of drafts accepted.
 */
using Microsoft.Extensions.Logging;
using IxdaLor.ERP.Application.Business.PurchaseInvoices;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core.Constants;
using IxdaLor.ERP.Core.Entities;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Shared;
using PurchaseInvoiceInput = IxdaLor.ERP.Core.Models.PurchaseInvoices.InputModel;
using PurchaseInvoiceDetailInput = IxdaLor.ERP.Core.Models.PurchaseInvoicedetails.InputModel;
using PurchaseInvoice = IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Application.Services;

/// <summary>
/// Auto-drafts a purchase invoice when an inventory item sold falls to or below its minimum quantity.
/// </summary>
public class AutoReorderService : IAutoReorderService
{
    private readonly IUnitOfWork _unitOfWork;
    private readonly ICurrentUser _currentUser;
    private readonly ISettingsService _settings;
    private readonly PurchaseInvoiceBusiness _purchaseInvoiceBusiness;
    private readonly ILogger<AutoReorderService> _logger;
    private readonly IActivityContext _activity;

    public AutoReorderService(
        IUnitOfWork unitOfWork,
        ICurrentUser currentUser,
        ISettingsService settings,
        PurchaseInvoiceBusiness purchaseInvoiceBusiness,
        ILogger<AutoReorderService> logger,
        IActivityContext activity)
    {
        _unitOfWork = unitOfWork;
        _currentUser = currentUser;
        _settings = settings;
        _purchaseInvoiceBusiness = purchaseInvoiceBusiness;
        _logger = logger;
        _activity = activity;
    }

    /// <summary>
    /// Every failed gate is logged and returns 0 rather than throwing, so callers learn only a
    /// count.
    /// </summary>
    public async Task<int> CheckAndCreateDraftsForSaleAsync(Guid salesInvoiceId, CancellationToken ct = default)
    {
        // Any exception is logged and turns into a return of 0, even one raised after some drafts
        // were created, so their count is not returned in that case.
        try
        {
            // Only run while the AutoReorder capability is open for the current activity.
            if (!_activity.Allows(Capability.AutoReorder))
            {
                _logger.LogDebug("AutoReorder skipped: capability closed for the current activity domain.");
                return 0;
            }

            if (!_settings.Get<bool>("AutoReorder.Enabled"))
            {
                _logger.LogDebug("AutoReorder skipped: feature disabled via settings.");
                return 0;
            }

            // The suspense account also marks auto drafts, because HasOpenAutoDraftAsync below is
            // queried by item and by this account id.
            var suspenseAccountId = _settings.Get<Guid?>("AutoReorder.SuspenseAccountId");

            if (!suspenseAccountId.HasValue || suspenseAccountId.Value == Guid.Empty)
            {
                _logger.LogDebug("AutoReorder skipped: SuspenseAccountId not configured.");
                return 0;
            }

            // The branch is required and logged, but the draft itself is tied to the sale's
            // inventory, not to this id.
            var branchId = _currentUser.CurrentBranchId;

            if (!branchId.HasValue)
            {
                _logger.LogDebug("AutoReorder skipped: no CurrentBranchId.");
                return 0;
            }

            var invoice = await _unitOfWork.SalesInvoices.FindAsync(salesInvoiceId, true);

            if (invoice == null || invoice.InventoryId == null)
            {
                _logger.LogWarning("AutoReorder: SalesInvoice {Id} not found or has no inventory.", salesInvoiceId);

                return 0;
            }

            // Distinct collapses several lines of one item into a single check, so a sale with two
            // lines of the same item yields at most one draft for it.
            var itemIds = invoice.SalesInvoiceDetails
                .Select(d => d.ItemMeasureUnit.ItemId)
                .Distinct()
                .ToList();

            if (itemIds.Count == 0) return 0;

            // Resolve a default currency once per batch.
            var currencies = (await _unitOfWork.Currencies.SearchAsync<Currency>(new(), c => c))?.ToList();

            if (currencies == null || currencies.Count == 0)
            {
                _logger.LogWarning("AutoReorder skipped: no Currency available.");
                return 0;
            }

            var defaultCurrencyId = _settings.Get<Guid?>("AutoReorder.DefaultCurrencyId");
            // A configured currency id that matches no row yields null here, and the next line
            // then falls back to the first currency the search returned.
            var currency = defaultCurrencyId.HasValue && defaultCurrencyId.Value != Guid.Empty
                ? currencies.FirstOrDefault(c => c.Id == defaultCurrencyId.Value)
                : null;

            currency ??= currencies.First();

            // Without the setting the multiplier is 2.
            var defaultMultiplier = _settings.Get<decimal>("AutoReorder.DefaultQuantityMultiplier", 2m);
            var pricingStrategy = _settings.Get<AutoReorderPricingStrategy>("AutoReorder.PricingStrategy");

            int created = 0;

            foreach (var itemId in itemIds)
            {
                var item = await _unitOfWork.Item.FindAsync(itemId, false);

                // Items with sales alerts off or with no positive minimum are never reordered.
                if (item == null || !item.AlertInSales || item.MinimumQuantity <= 0)
                    continue;

                var available = await _unitOfWork.InventoryDetails
                    .GetItemAvailableQuantityAsync(invoice.InventoryId.Value, itemId);

                // The comparison is strict, so stock equal to the minimum still reorders: with
                // MinimumQuantity 5, available 5 drafts an order and available 6 skips.
                if (available > item.MinimumQuantity)
                    continue;

                // Skipping items that already have an open draft keeps repeated sales of a low
                // item from stacking drafts until the existing one is dealt with.
                if (await _unitOfWork.PurchaseInvoice.HasOpenAutoDraftAsync(itemId, suspenseAccountId.Value, ct))
                {
                    _logger.LogDebug("AutoReorder: open draft already exists for Item={ItemId}.", itemId);
                    continue;
                }

                var measureUnits = await _unitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(itemId);

                // The base unit is the first unit with conversion Quantity 1, and the draft line
                // uses it so that reorderQuantity is counted in base units.
                var mainUnit = measureUnits?.FirstOrDefault(m => m.Quantity == 1);

                if (mainUnit == null)
                {
                    _logger.LogWarning("AutoReorder skipped Item={ItemId}: no base measure unit (Quantity=1).", itemId);
                    continue;
                }

                // A per-item setting overrides the computed amount. Otherwise, for example,
                // MinimumQuantity 5 with the default multiplier 2 orders 10. A zero or negative
                // override suppresses the draft through the next check.
                var reorderQuantity = _settings.Get<decimal?>(AutoReorderSettings.ItemQuantityOverrideKey(itemId))
                    ?? item.MinimumQuantity * defaultMultiplier;

                if (reorderQuantity <= 0) continue;

                // Any strategy other than the two purchase-history ones sets the price to 0, to be
                // filled in by hand.
                decimal unitPrice = pricingStrategy switch
                {
                    AutoReorderPricingStrategy.LastPurchasePrice => await _unitOfWork.PurchaseInvoice
                        .GetLastPurchasePriceForItemAsync(itemId, ct),

                    AutoReorderPricingStrategy.AveragePurchasePrice => await _unitOfWork.PurchaseInvoice
                        .GetAveragePurchasePriceForItemAsync(itemId, ct),

                    _ => 0m
                };

                // Header totals and the paid value are all zero; only the single detail line
                // carries a quantity and a price.
                var draft = new PurchaseInvoiceInput
                {
                    // Use the suspense account for both the account and the payment method.
                    AccountId = suspenseAccountId.Value,
                    PaymentMethodId = suspenseAccountId.Value,
                    InventoryId = invoice.InventoryId.Value,
                    CurrencyId = currency.Id,
                    UserId = _currentUser.Id,
                    Classification = PurchaseInvoice.InvoiceClassification.Actual,
                    Type = PurchaseInvoice.PaymentType.cash,
                    Date = DateTime.Now,
                    SupplierInvoiceDate = DateTime.Now,
                    NewExchangeRate = currency.ExchangeRate,
                    TotalPrice = 0,
                    TotalPurchaseLiby = 0,
                    TotelNet = 0,
                    TotelReduction = 0,
                    TotelExpenses = 0,
                    PaidValue = 0,
                    Note = "تم الإنشاء تلقائياً عند نقص المخزون — يرجى ضبط المورد والسعر ثم الاعتماد.",
                    PurchaseInvoicedetails = new List<PurchaseInvoiceDetailInput>
                    {
                        new()
                        {
                            // LibyPrice is the line price multiplied by the currency's exchange
                            // rate, so a price of 4 at rate 1.5 gives 6.
                            ItemId = itemId,
                            ItemName = item.Name,
                            MeasureUnitId = mainUnit.MeasureUnitId,
                            Quantity = reorderQuantity,
                            Price = unitPrice,
                            LibyPrice = unitPrice * currency.ExchangeRate
                        }
                    }
                };

                // Drafts are created one item at a time, and a rejected draft only logs a warning
                // before the loop moves to the next item.
                var response = await _purchaseInvoiceBusiness.CreateUncertifiedAsync(draft, bypassPermission: true);

                if (response.IsValid)
                {
                    created++;

                    _logger.LogInformation(
                        "AutoReorder: draft created Item={ItemId} Qty={Qty} Branch={BranchId} DraftId={DraftId}",
                        itemId, reorderQuantity, branchId, response.Model.Item1);
                }
                else
                {
                    _logger.LogWarning(
                        "AutoReorder: draft creation failed Item={ItemId} State={State}", itemId, response.State);
                }
            }

            return created;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "AutoReorder failed for SalesInvoice {Id}.", salesInvoiceId);
            return 0;
        }
    }
}

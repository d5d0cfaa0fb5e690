/*
 * Loads a chosen supplier's ledger for a date range. The user finds the supplier through a name
 * search, and the page then fetches the ledger for that supplier and range. A failed load shows an
 * error snackbar. The fields hold the selection, range, result and loading flag that the page
 * works from.
 */
using Microsoft.AspNetCore.Components;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;
using MudBlazor;

namespace IxdaLor.ERP.Web.Components.Pages;

public partial class SupplierLedgerPage
{
    [Inject]
    private ISnackbar Snackbar { get; set; } = null!;

    [Inject]
    private ISupplierLedgerApi LedgerApi { get; set; } = null!;

    [Inject]
    private ISupplierApi SupplierApi { get; set; } = null!;

    private SupplierRow? _supplier;
    /// <summary>
    /// The range defaults to the span from January 1 of the current year through today.
    /// </summary>
    private DateTime? _start = new DateTime(DateTime.Now.Year, 1, 1);
    private DateTime? _end = DateTime.Now.Date;
    private SupplierLedgerDto? _result;
    private bool _loading;

    private async Task<IEnumerable<SupplierRow>> SearchSuppliers(string? value, CancellationToken ct)
    {
        // Takes only the first page of up to 25 name matches; a failed or empty response yields an
        // empty list.
        var result = await SupplierApi.ListAsync(new SupplierFilter { Name = value, CurrentPage = 1, PageSize = 25 }, ct);
        return result.IsSuccess && result.Value != null ? result.Value.Suppliers : [];
    }

    /// <summary>
    /// Codes outside 1–9 all get the default label.
    /// </summary>
    private static string FamilyLabel(int family) => family switch
    {
        1 => "فاتورة بيع",
        2 => "فاتورة شراء",
        3 => "سند قبض",
        4 => "سند صرف",
        5 => "مسترد مبيعات",
        6 => "مسترد مشتريات",
        7 => "رصيد أول المدة",
        8 => "تحويل بين الفروع",
        9 => "تحويل بين الحسابات",
        _ => "أخرى",
    };

    private async Task LoadAsync()
    {
        // Does nothing until a supplier is chosen.
        if (_supplier == null) return;
        _loading = true;
        // A cleared start or end date falls back to the earliest possible date or to now.
        var result = await LedgerApi.GetLedgerAsync(_supplier.Id, _start ?? DateTime.MinValue, _end ?? DateTime.Now);
        _loading = false;
        // On failure the previous result stays in place; the API's error is shown, or fixed
        // fallback text if it has none.
        if (result.IsSuccess && result.Value != null)
            _result = result.Value;
        else
            Snackbar.Add(result.Error ?? "تعذّر تحميل الكشف", Severity.Error);
    }
}

/*
 * Loads voucher rows from the API for the current type and date range, and reloads them when the
 * tab or date range changes or a new voucher is confirmed in a dialog. Each trigger sets the
 * shared filter fields first, then calls LoadAsync.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

public partial class VouchersPage : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IVoucherApi Api { get; set; } = default!;

    private List<VoucherRow> _rows = new();
    private string? _search;
    /// <summary>
    /// Holds 2 while tab 0 is selected and 1 for any other tab; it is also passed to the dialog.
    /// </summary>
    private int _type = 2;
    /// <summary>
    /// The default range runs from January 1 of the current year through today.
    /// </summary>
    private DateTime _start = new(DateTime.Now.Year, 1, 1);
    private DateTime _end = DateTime.Now.Date;
    private MudTable<VoucherRow> _table = null!;
    private bool _loading;

    protected override async Task OnInitializedAsync()
        => await LoadAsync();

    private async Task OnTabChanged(int index)
    {
        _type = index == 0 ? 2 : 1;
        await LoadAsync();
    }

    private async Task OnRangeApplied((DateTime from, DateTime to) range)
    {
        _start = range.from;
        _end = range.to;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        // Renders now so the loading state shows during the await.
        StateHasChanged();
        ApiResult<List<VoucherRow>> result = await Api.ListAsync(_type, _start, _end);
        _loading = false;
        // On failure the previous rows stay shown.
        if (result.IsSuccess && result.Value is not null)
            _rows = result.Value;
        else
            Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task AddAsync()
    {
        DialogParameters p = new()
        {
            { nameof(VoucherFormDialog.Type), _type }
        };
        IDialogReference dialog = await DialogService.ShowAsync<VoucherFormDialog>(
            _type == 2 ? "سند قبض جديد" : "سند صرف جديد", p, DialogPresets.Medium);
        DialogResult? result = await dialog.Result;
        // A null result or a cancelled dialog skips the reload.
        if (result?.Canceled == false)
            await LoadAsync();
    }
}

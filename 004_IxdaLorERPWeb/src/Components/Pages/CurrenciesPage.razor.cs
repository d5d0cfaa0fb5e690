/*
 * Shows a currency list that it loads from the currency API when the page first initializes. It
 * reloads the whole list after a create or edit dialog closes without being canceled, and after a
 * confirmed delete succeeds. Any failure shows the API's error, or a fixed fallback text, in an
 * error snackbar. Create and edit share one dialog path, told apart only by whether an id is
 * passed.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Reference;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Reference;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/currencies")]
public partial class CurrenciesPage
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ICurrencyApi Api { get; set; } = null!;

    private List<CurrencyRow> _rows = new();
    private string? _search;
    private MudTable<CurrencyRow> _table = null!;
    private bool _loading;

    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        _loading = true;
        var result = await Api.ListAsync();
        _loading = false;
        // On failure the previous _rows are kept, so the table keeps showing the last loaded list
        // rather than emptying.
        if (result.IsSuccess && result.Value is not null) _rows = result.Value.Currencies;
        else Snackbar.Add(result.Error ?? "تعذّر تحميل العملات", Severity.Error);
    }

    private Task CreateAsync() => OpenAsync(null, null);
    private Task EditAsync(CurrencyRow row) => OpenAsync(row.Id, row);

    private async Task OpenAsync(Guid? id, CurrencyRow? existing)
    {
        var p = new DialogParameters<CurrencyFormDialog> { { x => x.Id, id }, { x => x.Existing, existing } };
        // A null id picks the first title, used for creating; a row's id picks the second, used
        // for editing.
        var dialog = await DialogService.ShowAsync<CurrencyFormDialog>(id is null ? "إضافة عملة" : "تعديل عملة", p, DialogPresets.Small);
        var result = await dialog.Result;
        // A null result or a canceled dialog skips the reload.
        if (result is not null && !result.Canceled) await LoadAsync();
    }

    private async Task DeleteAsync(CurrencyRow row)
    {
        var confirmed = await DialogService.ShowMessageBoxAsync(
            new MessageBoxOptions { Title = "تأكيد الحذف", Message = $"هل تريد حذف \"{row.Name}\"؟", YesText = "حذف", CancelText = "إلغاء" });
        // Only an explicit true goes on; a null from dismissing the box counts as no.
        if (confirmed != true) return;
        var result = await Api.DeleteAsync(row.Id);
        // The list is reloaded only after a successful delete.
        if (result.IsSuccess) { Snackbar.Add("تم الحذف بنجاح", Severity.Success); await LoadAsync(); }
        else Snackbar.Add(result.Error ?? "تعذّر الحذف", Severity.Error);
    }
}

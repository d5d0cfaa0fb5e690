/*
 * Lists treasuries in a table and offers create, rename and delete actions, each calling the
 * treasury API, showing the outcome in a snackbar and reloading the whole list after a success.
 * Create and rename share one name dialog, while delete first asks for confirmation. A failed call
 * leaves the current rows as they are and shows the API's error text, or a fixed fallback message
 * when that text is null.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Reference;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/treasuries")]
public partial class TreasuriesPage : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ITreasuryApi Api { get; set; } = null!;

    private List<TreasuryRow> _rows = new();
    private string? _search;
    private MudTable<TreasuryRow> _table = null!;
    private bool _loading;

    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        _loading = true;
        var result = await Api.ListAsync();
        // The flag is cleared before the result is checked, so it drops on both success and
        // failure; a failed load keeps the previously shown rows.
        _loading = false;
        if (result.IsSuccess && result.Value != null) _rows = result.Value;
        else Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task CreateAsync()
    {
        var name = await PromptAsync("إضافة خزينة", null);
        // Null means the dialog was cancelled or dismissed, so nothing is sent to the API.
        if (name is null) return;
        var result = await Api.CreateAsync(name);
        if (result.IsSuccess) { Snackbar.Add("تمت الإضافة", Severity.Success); await LoadAsync(); }
        else Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
    }

    private async Task EditAsync(TreasuryRow row)
    {
        var name = await PromptAsync("تعديل خزينة", row.Name);
        if (name is null) return;
        var result = await Api.UpdateAsync(row.Id, name);
        if (result.IsSuccess) { Snackbar.Add("تم التعديل", Severity.Success); await LoadAsync(); }
        else Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
    }

    private async Task DeleteAsync(TreasuryRow row)
    {
        var confirmed = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        { Title = "تأكيد الحذف", Message = $"هل تريد حذف \"{row.Name}\"؟", YesText = "حذف", CancelText = "إلغاء" });
        // The message box yields a nullable bool; only an explicit true proceeds, while false or
        // null (dismissed) aborts.
        if (confirmed != true) return;
        var result = await Api.DeleteAsync(row.Id);
        if (result.IsSuccess) { Snackbar.Add("تم الحذف", Severity.Success); await LoadAsync(); }
        else Snackbar.Add(result.Error ?? "تعذّر الحذف", Severity.Error);
    }

    private async Task<string?> PromptAsync(string title, string? initial)
    {
        var ps = new DialogParameters<CategoryNameDialog> { { x => x.Title, title }, { x => x.InitialName, initial } };
        var dialog = await DialogService.ShowAsync<CategoryNameDialog>(title, ps, DialogPresets.Tiny);
        var result = await dialog.Result;
        // Returns the entered name only when the dialog closed without cancelling and its data is
        // a string; every other case gives null, which callers read as "abort".
        return result is not null && !result.Canceled ? result.Data as string : null;
    }
}

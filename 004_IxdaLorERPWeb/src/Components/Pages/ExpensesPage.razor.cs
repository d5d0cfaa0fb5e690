/*
 * Backs an expenses page. It loads the full expense list once from the expense API and filters it
 * in memory by search text. It reloads the list after a dialog save or a confirmed delete. Add and
 * edit share one dialog path, told apart by whether an id is passed. API failures are shown as
 * error snackbars.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Reference;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Reference;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// صفحة المصروفات (Vuexy serverside):
/// MudTable مغلّف بـ MudPaper مع شريط بحث أعلى الجدول وVuexyPager في الأسفل.
/// البحث محلّي على القائمة المُحمَّلة (الجدول صغير).
/// الأزرار مغطّاة بـ AuthorizeView.
/// </summary>
public partial class ExpensesPage
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IExpenseApi Api { get; set; } = default!;

    private MudTable<ExpenseRow> _table = default!;
    private List<ExpenseRow> _rows = new();
    private bool _loading;

    private string? _search;
    /// <summary>
    /// The filter is recomputed on every read. Once a non-blank search is set, rows with a null
    /// Name are excluded. Matching is a case-insensitive substring test, so "fuel" matches "Fuel
    /// Costs".
    /// </summary>
    private IEnumerable<ExpenseRow> _filtered =>
        string.IsNullOrWhiteSpace(_search)
            ? _rows
            : _rows.Where(r => r.Name != null &&
                               r.Name.Contains(_search, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// Any classification other than ShippingExpenses falls back to the general-expenses label.
    /// </summary>
    private static string ClassificationLabel(ExpenseClassification c) =>
        c == ExpenseClassification.ShippingExpenses ? "مصاريف الشحن" : "مصروفات عامة";

    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        _loading = true;
        var result = await Api.ListAsync();
        _loading = false;

        // On failure the previous _rows are kept, so the table goes on showing the last loaded
        // list instead of clearing.
        if (result.IsSuccess && result.Value is not null)
            _rows = result.Value;
        else
            Snackbar.Add(result.Error ?? "تعذّر تحميل المصروفات", Severity.Error);
    }

    private Task CreateAsync() => OpenAsync(null, null);
    private Task EditAsync(ExpenseRow row) => OpenAsync(row.Id, row);

    /// <summary>
    /// A null id opens the dialog with the add title. Only a result that is present and not
    /// canceled triggers a reload.
    /// </summary>
    private async Task OpenAsync(Guid? id, ExpenseRow? existing)
    {
        var parameters = new DialogParameters<ExpenseFormDialog>
        {
            { x => x.Id, id },
            { x => x.Existing, existing },
        };
        var dialog = await DialogService.ShowAsync<ExpenseFormDialog>(
            id is null ? "إضافة مصروف" : "تعديل مصروف", parameters, DialogPresets.Small);

        var res = await dialog.Result;
        if (res is not null && !res.Canceled)
            await LoadAsync();
    }

    private async Task DeleteAsync(ExpenseRow row)
    {
        var confirmed = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = $"هل تريد حذف \"{row.Name}\"؟",
            YesText = "حذف",
            CancelText = "إلغاء"
        });
        // A null result from the message box counts as not confirmed.
        if (confirmed != true) return;

        var result = await Api.DeleteAsync(row.Id);
        if (result.IsSuccess)
        {
            Snackbar.Add("تم الحذف بنجاح", Severity.Success);
            await LoadAsync();
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر الحذف", Severity.Error);
        }
    }
}

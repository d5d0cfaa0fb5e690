/*
 * Holds the users page's state and actions. It loads the user list from IUserApi into _rows, opens
 * UserFormDialog to create or edit, and asks for confirmation before deleting. After a dialog that
 * was not canceled, or after a successful delete, it reloads the whole list. API failures are
 * shown in the snackbar, with a fixed message used when no error text is returned.
 */
using MudBlazor;
using Microsoft.AspNetCore.Components;
using IxdaLor.ERP.Web.Components.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Pages;

public partial class UsersPage
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IUserApi Api { get; set; } = default!;

    private List<KeyValueOption> _rows = new();
    private string? _search;
    private MudTable<KeyValueOption> _table = default!;
    private bool _loading;

    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        // _loading brackets the API call so the table shows its loading state. On failure, _rows
        // keeps its previous contents.
        _loading = true;
        var r = await Api.ListAsync();
        _loading = false;
        if (r.IsSuccess && r.Value is not null) _rows = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private Task CreateAsync() => OpenAsync(null);
    private Task EditAsync(KeyValueOption row) => OpenAsync(row.Key);

    private async Task OpenAsync(Guid? id)
    {
        // A null id means create and selects the add title. A null or canceled result skips the
        // reload.
        var parameters = new DialogParameters<UserFormDialog> { { x => x.Id, id } };
        var dialog = await DialogService.ShowAsync<UserFormDialog>(id.HasValue ? "تعديل مستخدم" : "إضافة مستخدم", parameters, DialogPresets.Medium);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled) await LoadAsync();
    }

    private async Task DeleteAsync(KeyValueOption row)
    {
        var confirm = await DialogService.ShowMessageBoxAsync(
            new MessageBoxOptions { Title = "تأكيد الحذف", Message = $"هل تريد حذف \"{row.Value}\"؟", YesText = "حذف", CancelText = "إلغاء" });
        // Any answer other than true, including null, stops here before the API is called.
        if (confirm != true) return;
        var r = await Api.DeleteAsync(row.Key);
        if (r.IsSuccess) { Snackbar.Add("تم الحذف", Severity.Success); await LoadAsync(); }
        else Snackbar.Add(r.Error ?? "تعذّر الحذف", Severity.Error);
    }
}

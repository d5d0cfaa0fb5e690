/*
 * Code-behind for a page that lists groups from IGroupApi and lets the user add, edit or delete
 * them. Creating and editing share one form dialog, told apart by a null or non-null id. A reload
 * follows any dialog that closes without being canceled. Deletion asks for confirmation first and
 * reloads only if it succeeds.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Admin;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Pages;

public partial class GroupsPage
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IGroupApi Api { get; set; } = default!;

    private List<KeyValueOption> _rows = new();
    private string? _search;
    private MudTable<KeyValueOption> _table = default!;
    private bool _loading;

    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        _loading = true;
        var result = await Api.ListAsync();
        // The flag is cleared before the result is checked, so loading ends on both success and
        // failure.
        _loading = false;
        // On failure the earlier _rows stay in place and only an error snackbar shows, using the
        // API error or a fallback text.
        if (result.IsSuccess && result.Value is not null)
            _rows = result.Value;
        else
            Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private Task CreateAsync() => OpenAsync(null);
    /// <summary>
    /// The row's Key serves as the group id that is passed to the form dialog.
    /// </summary>
    private Task EditAsync(KeyValueOption row) => OpenAsync(row.Key);

    private async Task OpenAsync(Guid? id)
    {
        var parameters = new DialogParameters<GroupFormDialog> { { x => x.Id, id } };
        var dialog = await DialogService.ShowAsync<GroupFormDialog>(
            id is null ? "إضافة مجموعة" : "تعديل مجموعة", parameters, DialogPresets.Medium);
        var result = await dialog.Result;
        // A null or canceled result skips the reload.
        if (result is not null && !result.Canceled)
            await LoadAsync();
    }

    private async Task DeleteAsync(KeyValueOption row)
    {
        var confirmed = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = "هل تريد حذف \"" + row.Value + "\"؟",
            YesText = "حذف",
            CancelText = "إلغاء",
        });
        // The message box returns a nullable bool, so both a dismissal (null) and an explicit No
        // stop the delete.
        if (confirmed != true) return;

        var result = await Api.DeleteAsync(row.Key);
        if (result.IsSuccess)
        {
            Snackbar.Add("تم الحذف", Severity.Success);
            await LoadAsync();
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر الحذف", Severity.Error);
        }
    }
}

/*
 * Lists item groups from the API and lets the user create, edit and delete them. Create and edit
 * both go through OpenAsync, which shows the form dialog and reloads the list only when the dialog
 * closes without being cancelled. Delete asks for confirmation before calling the API, then
 * reloads. LoadAsync is the one refresh path: it sets _loading around the fetch, and on failure it
 * keeps the previous rows and shows an error in a snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// ItemGroupsPage – code-behind.
/// </summary>
public partial class ItemGroupsPage : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IItemGroupApi Api { get; set; } = default!;

    private List<ItemGroupRow> _rows = new();
    private string? _search;
    private MudTable<ItemGroupRow>? _table;
    private bool _loading;
    protected override async Task OnInitializedAsync() => await LoadAsync();

    private Task CreateAsync() => OpenAsync(null);
    /// <summary>
    /// A stored Sizelevel of 0 opens in the form as 1, so a row with 0 shows 1, while a row with 3
    /// shows 3.
    /// </summary>
    private Task EditAsync(ItemGroupRow row) => OpenAsync(row.Id, new ItemGroupForm { Name = row.Name, Quantity = row.Quantity, Sizelevel = row.Sizelevel == 0 ? 1 : row.Sizelevel });

    private async Task OpenAsync(Guid? id, ItemGroupForm? existing = null)
    {
        var parameters = new DialogParameters<ItemGroupFormDialog>
        {
            { x => x.Id, id },
            { x => x.Existing, existing },
        };
        // The first await opens the dialog and the second waits for it to close; a null id selects
        // the create title.
        var result = await (await DialogService.ShowAsync<ItemGroupFormDialog>(id is null ? "إضافة مجموعة" : "تعديل مجموعة", parameters, DialogPresets.Small)).Result;
        if (result is not null && !result.Canceled) await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true;
        var result = await Api.ListAsync();
        _loading = false;
        // On failure _rows is left unchanged, so the table keeps showing the last loaded list.
        if (result.IsSuccess && result.Value is not null) _rows = result.Value;
        else Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task DeleteAsync(ItemGroupRow row)
    {
        var confirm = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = $"حذف \"{row.Name}\"؟",
            YesText = "حذف",
            CancelText = "إلغاء",
        });
        // The result is a nullable bool, so anything but true, including null, stops the delete.
        if (confirm != true) return;
        var result = await Api.DeleteAsync(row.Id);
        if (result.IsSuccess)
        {
            Snackbar.Add("تم الحذف", Severity.Success);
            await LoadAsync();
        }
        else Snackbar.Add(result.Error ?? "تعذّر الحذف", Severity.Error);
    }
}

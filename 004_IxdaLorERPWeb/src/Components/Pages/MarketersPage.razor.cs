/*
 * Code-behind for a Blazor page that lists marketers in a server-paged MudTable fetched through
 * IMarketerApi, with the search text passed along on every load. Adding and editing open the same
 * form dialog. Deleting asks for confirmation first. After any saved or deleted change the table
 * reloads its server data, and API failures are shown as snackbar messages.
 */
namespace IxdaLor.ERP.Web.Components.Pages;

using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Services.Operations;

public partial class MarketersPage : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IMarketerApi Api { get; set; } = null!;

    private MudTable<MarketerRow> _table = null!;
    private string? _search;
    private bool _loading;

    /// <summary>
    /// One static options instance shared by both the add and edit dialogs.
    /// </summary>
    private static readonly DialogOptions _dialogOptions = new()
    {
        MaxWidth = MaxWidth.Medium, FullWidth = true, CloseOnEscapeKey = true,
    };

    private async Task<TableData<MarketerRow>> LoadAsync(TableState state, CancellationToken ct)
    {
        _loading = true;
        // MudTable pages are zero-based while the API takes a one-based page, so table page 0 is
        // requested as page 1.
        var result = await Api.ListAsync(_search, state.Page + 1, state.PageSize, ct);
        _loading = false;

        // On failure the table gets no rows and a total of 0, so the pager shows nothing.
        if (!result.IsSuccess || result.Value is null)
        {
            Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error);
            return new TableData<MarketerRow> { Items = Array.Empty<MarketerRow>(), TotalItems = 0 };
        }

        return new TableData<MarketerRow>
        {
            Items = result.Value.Data,
            TotalItems = result.Value.Total,
        };
    }

    private async Task AddAsync()
    {
        var preload = await Api.PreloadAsync();
        // A failed preload only warns; the dialog still opens and gets a suggested number of 0.
        if (!preload.IsSuccess)
        {
            Snackbar.Add(preload.Error ?? "تعذّر جلب الرقم المقترح", Severity.Warning);
        }

        var parameters = new DialogParameters<MarketerFormDialog>
        {
            { d => d.SuggestedNumber, preload.Value?.Number ?? 0 },
        };

        var dialog = await DialogService.ShowAsync<MarketerFormDialog>("إضافة مسوّق", parameters, _dialogOptions);
        var res = await dialog.Result;
        // A null or cancelled dialog result means nothing was saved, so the reload is skipped.
        if (res is not null && !res.Canceled)
        {
            await _table.ReloadServerData();
        }
    }

    private async Task EditAsync(MarketerRow row)
    {
        // The full record is fetched rather than reusing the row; if that fails, no dialog opens.
        var result = await Api.GetAsync(row.Id);
        if (!result.IsSuccess || result.Value is null)
        {
            Snackbar.Add(result.Error ?? "تعذّر جلب بيانات المسوّق", Severity.Error);
            return;
        }

        var parameters = new DialogParameters<MarketerFormDialog>
        {
            { d => d.Id, row.Id },
            { d => d.Existing, result.Value },
        };

        var dialog = await DialogService.ShowAsync<MarketerFormDialog>("تعديل مسوّق", parameters, _dialogOptions);
        var res = await dialog.Result;
        if (res is not null && !res.Canceled)
        {
            await _table.ReloadServerData();
        }
    }

    private async Task DeleteAsync(MarketerRow row)
    {
        var confirm = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = "حذف \"" + row.Name + "\"؟",
            YesText = "حذف",
            CancelText = "إلغاء",
        });

        // The result is nullable; both a dismissed box (null) and a "no" (false) abort the delete.
        if (confirm != true)
        {
            return;
        }

        var result = await Api.DeleteAsync(row.Id);
        if (result.IsSuccess)
        {
            Snackbar.Add("تم الحذف", Severity.Success);
            await _table.ReloadServerData();
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر الحذف", Severity.Error);
        }
    }
}

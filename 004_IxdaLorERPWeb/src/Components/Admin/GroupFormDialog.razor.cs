/*
 * Backs a dialog that creates or edits a permission group, meaning a name plus a set of permission
 * names. In edit mode it loads the group on open and seeds the selection. Section and item
 * checkboxes add to or remove from the shared _selected set. Search keeps an item when its display
 * text or its section title contains the term, ignoring case, drops sections left empty, and
 * leaves the selection untouched. Saving validates, sends the name and selection to create or
 * update, then closes or shows the error.
 */
namespace IxdaLor.ERP.Web.Components.Admin;

using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Infrastructure;
using static IxdaLor.ERP.Web.Infrastructure.PermissionCatalog;
using IxdaLor.ERP.Web.Services.Admin;

/// <summary>
/// شيت إضافة/تعديل مجموعة صلاحيات مع تشجير الصحات (الأقسام) والعناصر.
/// </summary>
public partial class GroupFormDialog
{
    [CascadingParameter] MudBlazor.IMudDialogInstance MudDialog { get; set; } = null!;
    [Parameter] public Guid? Id { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => Id.HasValue;

    [Inject] ISnackbar Snackbar { get; set; } = null!;
    [Inject] IGroupApi Api { get; set; } = null!;

    MudForm _form = null!;
    string _name = "";
    string? _search;
    bool _loading, _saving;

    /// <summary>
    /// Holds chosen permission names across all sections; as a set, repeated toggles or duplicate
    /// names from the server collapse to one entry.
    /// </summary>
    readonly HashSet<string> _selected = [];

    /// <summary>لأغراض البحث</summary>
    IEnumerable<PermissionGroup> FilteredGroups => string.IsNullOrWhiteSpace(_search)
        ? PermissionCatalog.All
        : PermissionCatalog.All
            .Select(g => new PermissionGroup(
                g.Title,
                g.Items.Where(i => i.Display.Contains(_search!, StringComparison.OrdinalIgnoreCase)
                                   || g.Title.Contains(_search!, StringComparison.OrdinalIgnoreCase)).ToList()))
            .Where(g => g.Items.Count > 0);

    protected override async Task OnInitializedAsync()
    {
        if (IsEdit)
        {
            _loading = true;
            var r = await Api.GetAsync(Id!.Value);
            if (r.IsSuccess && r.Value is not null)
            {
                _name = r.Value.Name;
                foreach (var p in r.Value.PermissionNames) _selected.Add(p);
            }
            else Snackbar.Add(r.Error ?? "تعذّر تحميل المجموعة", Severity.Error);
            // Cleared on failure too, since that path only shows a message.
            _loading = false;
        }
    }

    /// <summary>
    /// An empty section reports false, so its checkbox never shows as fully checked.
    /// </summary>
    bool GroupAllSelected(PermissionGroup g) => g.Items.Count > 0 && g.Items.All(i => _selected.Contains(i.Name));

    /// <summary>تحديد/إلغاء تحديد صحة كاملة</summary>
    void ToggleGroup(PermissionGroup g, bool on)
    {
        // Unchecking a section removes its items even if they were chosen one by one.
        foreach (var i in g.Items)
        {
            if (on) _selected.Add(i.Name);
            else _selected.Remove(i.Name);
        }
    }

    /// <summary>تبديل عنصر صلاحية فردية</summary>
    void Toggle(string name, bool on)
    {
        if (on) _selected.Add(name);
        else _selected.Remove(name);
    }

    private async Task SaveAsync()
    {
        await _form.Validate();
        // Returns before any API call, so _saving is never set on invalid input.
        if (!_form.IsValid) return;

        _saving = true;
        // The spread copies the selection, so later toggles cannot change the sent body.
        var body = new GroupForm { Name = _name, PermissionNames = [.. _selected] };
        var r = IsEdit
            ? await Api.UpdateAsync(Id!.Value, body)
            : await Api.CreateAsync(body);
        _saving = false;

        if (r.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم التعديل" : "تمت الإضافة", Severity.Success);
            // Ok(true) tells the caller that data changed; Cancel instead reports a canceled
            // result.
            MudDialog.Close(DialogResult.Ok(true));
        }
        else Snackbar.Add(r.Error ?? "تعذّر الحفظ", Severity.Error);
    }

    private void Cancel() => MudDialog.Cancel();
}

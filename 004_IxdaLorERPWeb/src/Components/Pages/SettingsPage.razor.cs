/*
 * Shows the setting keys and values of one scope, either global or a single branch, and lets an
 * editor save a value under a key or delete a key. The scope select, the form and the delete
 * buttons all work through _branchId. Scope and ScopeId are derived from it for every Api call, so
 * each read and write targets the scope currently selected. Initialization loads the branch list
 * first so the select can offer it, and then loads the settings. Changing the scope, saving and
 * deleting each end by reloading. Clicking a row copies its key and value into the form, which is
 * how an existing value is edited.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// الإعدادات: قائمة المفاتيح وقيمها في نطاق (عام أو فرع)، وحفظ قيمة، وحذف مفتاح.
/// </summary>
[Route("/settings")]
public class SettingsPage : ComponentBase
{
    private const string Title = "الإعدادات";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ISettingsApi Api { get; set; } = null!;
    [Inject] private IDepartmentApi Departments { get; set; } = null!;

    private List<KeyValuePair<string, string>> _rows = [];
    /// <summary>
    /// Options for the scope select. The list stays empty if the branch list fails to load, which
    /// leaves only the global choice.
    /// </summary>
    private List<KeyValueOption> _branches = [];
    /// <summary>
    /// Guid.Empty stands for the global scope; any other id is a branch's own scope.
    /// </summary>
    private Guid _branchId;
    /// <summary>
    /// _key and _value back the form inputs. They are not cleared after a save, so the saved pair
    /// stays in the form.
    /// </summary>
    private string? _key, _value, _search;
    private MudTable<KeyValuePair<string, string>>? _table;
    private bool _loading;

    /// <summary>
    /// Example: with the global choice selected, _branchId is Guid.Empty, so Scope is
    /// SettingScopes.Global and ScopeId is null. With a branch selected, Scope is
    /// SettingScopes.Department and ScopeId is that branch's id.
    /// </summary>
    private int Scope => _branchId == Guid.Empty ? SettingScopes.Global : SettingScopes.Department;
    private Guid? ScopeId => _branchId == Guid.Empty ? null : _branchId;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, Title)));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewSetting");
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض الإعدادات.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", Icons.Material.Filled.Settings);
        b.AddComponentParameter(2, "Title", Title);
        b.AddComponentParameter(3, "Description", "مفاتيح الإعدادات وقيمها — عامة أو لفرع");
        b.CloseComponent();

        b.OpenComponent<MudPaper>(4);
        b.AddComponentParameter(5, "Elevation", 1);
        b.AddComponentParameter(6, "Class", "pa-3 mb-4");
        b.AddAttribute(7, "ChildContent", (RenderFragment)(p =>
        {
            p.OpenElement(0, "div");
            p.AddAttribute(1, "class", "d-flex align-end gap-3 flex-wrap");
            p.AddContent(10, Field("النطاق", s =>
            {
                s.OpenComponent<MudSelect<Guid>>(0);
                s.AddComponentParameter(1, "Variant", Variant.Outlined);
                s.AddComponentParameter(2, "Margin", Margin.Dense);
                s.AddComponentParameter(3, "Value", _branchId);
                // The new scope is stored before LoadAsync runs, so the reload reads Scope and
                // ScopeId for the new choice.
                s.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<Guid>(this, async v => { _branchId = v; await LoadAsync(); }));
                s.AddAttribute(5, "ChildContent", (RenderFragment)(items =>
                {
                    // The global option is always first and carries Guid.Empty, which Scope and
                    // ScopeId read as the global scope.
                    items.OpenComponent<MudSelectItem<Guid>>(6);
                    items.AddComponentParameter(7, "Value", Guid.Empty);
                    items.AddAttribute(8, "ChildContent", (RenderFragment)(t => t.AddContent(9, "عام")));
                    items.CloseComponent();
                    foreach (var branch in _branches)
                    {
                        items.OpenComponent<MudSelectItem<Guid>>(10);
                        items.AddComponentParameter(11, "Value", branch.Key);
                        // Each branch option uses the branch's Key as its value and the branch's
                        // Value as its text.
                        items.AddAttribute(12, "ChildContent", (RenderFragment)(t => t.AddContent(13, branch.Value)));
                        items.CloseComponent();
                    }
                }));
                s.CloseComponent();
            }));
            // Saving and deleting are one permission in the Api (EditSetting).
            p.OpenComponent<AuthorizeView>(20);
            p.AddComponentParameter(21, "Policy", "EditSetting");
            p.AddAttribute(22, "ChildContent", (RenderFragment<AuthenticationState>)(_ => RenderSetForm));
            p.CloseComponent();
            p.CloseElement();
        }));
        b.CloseComponent();

        b.OpenComponent<MudPaper>(8);
        b.AddComponentParameter(9, "Elevation", 2);
        b.AddAttribute(10, "ChildContent", (RenderFragment)RenderTable);
        b.CloseComponent();
    }

    private void RenderSetForm(RenderTreeBuilder b)
    {
        // Each input shows the current field value and writes edits straight back through its
        // setter, so SetAsync reads exactly what was typed or copied from a clicked row.
        b.AddContent(0, Field("المفتاح", TextInput(_key, v => _key = v)));
        b.AddContent(1, Field("القيمة", TextInput(_value, v => _value = v)));
        b.OpenComponent<MudButton>(2);
        b.AddComponentParameter(3, "Variant", Variant.Filled);
        b.AddComponentParameter(4, "Color", Color.Primary);
        b.AddComponentParameter(5, "Class", "mb-1");
        b.AddComponentParameter(6, "StartIcon", Icons.Material.Filled.Save);
        b.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SetAsync));
        b.AddAttribute(8, "ChildContent", (RenderFragment)(t => t.AddContent(9, "حفظ")));
        b.CloseComponent();
    }

    /// <summary>
    /// Returns a fragment so RenderSetForm can wrap it in Field. The value is captured when the
    /// fragment is built, which happens on every render of the form.
    /// </summary>
    private RenderFragment TextInput(string? value, Action<string> setValue) => t =>
    {
        t.OpenComponent<MudTextField<string>>(0);
        t.AddComponentParameter(1, "Variant", Variant.Outlined);
        t.AddComponentParameter(2, "Margin", Margin.Dense);
        t.AddComponentParameter(3, "Value", value);
        t.AddComponentParameter(4, "ValueChanged", EventCallback.Factory.Create<string>(this, setValue));
        t.CloseComponent();
    };

    /// <summary>
    /// One labelled field of the form row (the shared FormField), at a fixed minimum width.
    /// </summary>
    private static RenderFragment Field(string label, RenderFragment input) => b =>
    {
        b.OpenElement(0, "div");
        b.AddAttribute(1, "style", "min-width:220px;");
        b.OpenComponent<FormField>(2);
        b.AddComponentParameter(3, "Label", label);
        b.AddAttribute(4, "ChildContent", input);
        b.CloseComponent();
        b.CloseElement();
    };

    private void RenderTable(RenderTreeBuilder b)
    {
        b.OpenComponent<MudTable<KeyValuePair<string, string>>>(0);
        b.AddComponentParameter(1, "Items", _rows);
        // Each key-value pair is tested against the search text current when the table renders, so
        // searching only narrows the loaded scope.
        b.AddComponentParameter(2, "Filter", new Func<KeyValuePair<string, string>, bool>(row => RowSearch.Match(row, _search)));
        b.AddComponentParameter(3, "Hover", true);
        b.AddComponentParameter(4, "Dense", true);
        b.AddComponentParameter(5, "Striped", true);
        b.AddComponentParameter(6, "Loading", _loading);
        b.AddComponentParameter(7, "RowsPerPage", 50);
        // A clicked row fills the form, so its value can be changed and saved under the same key.
        b.AddComponentParameter(8, "OnRowClick", EventCallback.Factory.Create<TableRowClickEventArgs<KeyValuePair<string, string>>>(this,
            e => (_key, _value) = (e.Item.Key, e.Item.Value)));
        b.AddAttribute(9, "ToolBarContent", (RenderFragment)(t =>
        {
            t.OpenComponent<TableSearch>(0);
            t.AddComponentParameter(1, "Value", _search);
            t.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
            t.CloseComponent();
        }));
        b.AddAttribute(10, "HeaderContent", (RenderFragment)(h =>
        {
            // The third header is empty because it sits over the delete-button column.
            foreach (var title in new[] { "المفتاح", "القيمة", "" })
            {
                h.OpenComponent<MudTh>(0);
                h.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, title)));
                h.CloseComponent();
            }
        }));
        b.AddAttribute(11, "RowTemplate", (RenderFragment<KeyValuePair<string, string>>)(row => r =>
        {
            r.OpenComponent<MudTd>(0);
            // Keys are shown left-to-right and left-aligned.
            r.AddComponentParameter(1, "Style", "direction:ltr;text-align:left;");
            r.AddAttribute(2, "ChildContent", (RenderFragment)(c => c.AddContent(3, row.Key)));
            r.CloseComponent();
            r.OpenComponent<MudTd>(4);
            r.AddAttribute(5, "ChildContent", (RenderFragment)(c => c.AddContent(6, row.Value)));
            r.CloseComponent();
            r.OpenComponent<MudTd>(7);
            r.AddComponentParameter(8, "Style", "width:60px;text-align:center;");
            r.AddAttribute(9, "ChildContent", (RenderFragment)(c =>
            {
                c.OpenComponent<AuthorizeView>(0);
                c.AddComponentParameter(1, "Policy", "EditSetting");
                // The delete button only renders for users who pass the edit policy. Its lambda
                // captures this row's key, so a click deletes the key shown on that row.
                c.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => d =>
                {
                    d.OpenComponent<MudIconButton>(0);
                    d.AddComponentParameter(1, "Icon", Icons.Material.Filled.Delete);
                    d.AddComponentParameter(2, "Size", Size.Small);
                    d.AddComponentParameter(3, "Color", Color.Error);
                    d.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(row.Key)));
                    d.CloseComponent();
                }));
                c.CloseComponent();
            }));
            r.CloseComponent();
        }));
        b.AddAttribute(12, "NoRecordsContent", (RenderFragment)(n =>
        {
            n.OpenComponent<MudText>(0);
            n.AddComponentParameter(1, "Class", "pa-4");
            n.AddComponentParameter(2, "Align", Align.Center);
            n.AddAttribute(3, "ChildContent", (RenderFragment)(t => t.AddContent(4, "لا توجد إعدادات في هذا النطاق")));
            n.CloseComponent();
        }));
        b.AddAttribute(13, "PagerContent", (RenderFragment)(p =>
        {
            p.OpenComponent<VuexyPager<KeyValuePair<string, string>>>(0);
            p.AddComponentParameter(1, "Table", _table);
            p.CloseComponent();
        }));
        // Stores the table instance for the pager fragment above.
        b.AddComponentReferenceCapture(14, table => _table = (MudTable<KeyValuePair<string, string>>)table);
        b.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        // Branches load before the settings so the select already has its options when the
        // settings arrive. A failed branch call is not reported and leaves the list empty.
        var branches = await Departments.ListAsync();
        if (branches.IsSuccess && branches.Value is not null) _branches = branches.Value;
        await LoadAsync();
    }

    private async Task LoadAsync()
    {
        _loading = true; StateHasChanged();
        var r = await Api.GetAllAsync(Scope, ScopeId);
        _loading = false;
        // Another scope's keys are not left on screen when this scope fails to load.
        _rows = r.IsSuccess && r.Value is not null ? r.Value.OrderBy(s => s.Key).ToList() : [];
        // Only a failed call shows a message. A success with a null value shows the empty-table
        // text without a snackbar.
        if (!r.IsSuccess) Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task SetAsync()
    {
        // A null, empty or whitespace-only key stops the save with a warning before any Api call
        // is made.
        if (string.IsNullOrWhiteSpace(_key)) { Snackbar.Add("أدخل المفتاح", Severity.Warning); return; }
        // The key is trimmed so surrounding spaces do not create a separate key, and a null value
        // is sent as an empty string. The pair is written to the currently selected scope.
        var r = await Api.SetAsync(_key.Trim(), _value ?? string.Empty, Scope, ScopeId);
        // On failure the form keeps its input and the table is not reloaded.
        if (!r.IsSuccess) { Snackbar.Add(r.Error ?? "تعذّر الحفظ", Severity.Error); return; }
        Snackbar.Add("تم حفظ الإعداد", Severity.Success);
        await LoadAsync();
    }

    private async Task DeleteAsync(string key)
    {
        var confirm = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف", Message = $"حذف الإعداد \"{key}\"؟", YesText = "حذف", CancelText = "إلغاء"
        });
        // The message box returns a nullable bool that is null when dismissed, so only an explicit
        // yes continues.
        if (confirm != true) return;
        // The delete is limited to the selected scope; the same key stored in another scope is not
        // part of this call.
        var r = await Api.DeleteAsync(key, Scope, ScopeId);
        if (!r.IsSuccess) { Snackbar.Add(r.Error ?? "تعذّر الحذف", Severity.Error); return; }
        Snackbar.Add("تم حذف الإعداد", Severity.Success);
        await LoadAsync();
    }
}

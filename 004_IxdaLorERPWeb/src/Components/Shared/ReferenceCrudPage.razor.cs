/*
 * Builds a complete maintenance screen for one reference list of id/name pairs, identified by
 * Route and fetched through IReferenceApi. The whole screen sits behind the ViewPerm policy. The
 * add, edit and delete controls each sit behind their own policy, so users see only the actions
 * they are allowed. Searching filters the loaded rows in memory; it never sends another request.
 * Creating or editing opens ReferenceFormDialog, and deleting asks for confirmation first. Each
 * successful change ends in LoadAsync, which replaces the whole list from the server instead of
 * patching it locally.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Reference;

namespace IxdaLor.ERP.Web.Components.Shared;

/// <summary>
/// شاشة صيانة مرجعية موحّدة: جدول + بحث + إنشاء + تعديل + حذف بنموذج نافذة.
/// </summary>
public class ReferenceCrudPage : ComponentBase
{
    /// <summary>
    /// Shown in the header and repeated in the not-authorized warning.
    /// </summary>
    [Parameter][EditorRequired] public string Title { get; set; } = string.Empty;
    [Parameter] public string Description { get; set; } = string.Empty;
    [Parameter] public string EntityLabel { get; set; } = "عنصر";
    /// <summary>
    /// Passed unchanged to every API call and to the form dialog; it selects which reference list
    /// the screen works on.
    /// </summary>
    [Parameter][EditorRequired] public string Route { get; set; } = string.Empty;
    /// <summary>
    /// Inner SVG markup handed to MudIcon through PageHeader.
    /// </summary>
    [Parameter] public string Icon { get; set; } = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 2l-5.5 9h11z\"/><circle cx=\"17.5\" cy=\"17.5\" r=\"4.5\"/><path d=\"M3 13.5h8v8H3z\"/>";
    /// <summary>
    /// These four are authorization policy names, each evaluated by its own AuthorizeView.
    /// </summary>
    [Parameter][EditorRequired] public string ViewPerm { get; set; } = string.Empty;
    [Parameter][EditorRequired] public string AddPerm { get; set; } = string.Empty;
    [Parameter][EditorRequired] public string EditPerm { get; set; } = string.Empty;
    [Parameter][EditorRequired] public string DeletePerm { get; set; } = string.Empty;

    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private IReferenceApi Api { get; set; } = default!;

    /// <summary>
    /// Replaced as a whole on each successful load. A failed load leaves the previous rows in
    /// place.
    /// </summary>
    private List<NameRow> _rows = [];
    /// <summary>
    /// Filled by the component reference capture in RenderTable and handed to the pager.
    /// </summary>
    private MudTable<NameRow> _table = default!;
    private bool _loading;
    private string? _search;

    /// <summary>
    /// Recomputed on every access, so each render sees the current search text. The match is a
    /// case-insensitive substring: "ab" matches "Cab". While a search is active, rows with a null
    /// Name are dropped. A blank search returns every row.
    /// </summary>
    private IEnumerable<NameRow> _filtered =>
        string.IsNullOrWhiteSpace(_search) ? _rows : _rows.Where(r => r.Name is not null && r.Name.Contains(_search, StringComparison.OrdinalIgnoreCase));

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", ViewPerm);
        // The authentication state argument is ignored. The method groups convert to
        // RenderFragment, so the page body is only built when the policy passes.
        builder.AddComponentParameter(2, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderPage));
        builder.AddComponentParameter(3, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
        builder.CloseComponent();
    }

    /// <summary>
    /// The add button goes into PageHeader's ChildContent, which places it at the end of the header
    /// row. The table is wrapped in an elevated MudPaper.
    /// </summary>
    private void RenderPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Icon", Icon);
        builder.AddComponentParameter(2, "Title", Title);
        builder.AddComponentParameter(3, "Description", Description);
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderAddButton);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(5);
        builder.AddComponentParameter(6, "Elevation", 2);
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    private void RenderAddButton(RenderTreeBuilder builder)
    {
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", AddPerm);
        // Inside the AuthorizeView, so users without AddPerm get no add button at all rather than
        // a disabled one.
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudButton>(3);
            b.AddComponentParameter(4, "Variant", Variant.Filled);
            b.AddComponentParameter(5, "Color", Color.Primary);
            b.AddComponentParameter(6, "StartIcon", Icons.Material.Filled.Add);
            // Using this as the callback receiver makes the component re-render after CreateAsync
            // finishes.
            b.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
            b.AddComponentParameter(8, "ChildContent", (RenderFragment)(t => t.AddContent(9, $"إضافة {EntityLabel}")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<NameRow>>(0);
        // Items is the already filtered sequence. Filter is set to null so MudTable adds no
        // filtering of its own on top of it.
        builder.AddComponentParameter(1, "Items", _filtered);
        builder.AddComponentParameter(2, "Hover", true);
        builder.AddComponentParameter(3, "Dense", true);
        builder.AddComponentParameter(4, "Striped", true);
        builder.AddComponentParameter(5, "Loading", _loading);
        builder.AddComponentParameter(6, "LoadingProgressColor", Color.Primary);
        builder.AddComponentParameter(7, "Filter", null);
        builder.AddComponentParameter(8, "RowsPerPage", 10);
        builder.AddComponentParameter(9, "ToolBarContent", (RenderFragment)RenderToolBar);
        builder.AddComponentParameter(10, "HeaderContent", (RenderFragment)RenderHeader);
        builder.AddComponentParameter(11, "RowTemplate", (RenderFragment<NameRow>)(row => b => RenderRow(b, row)));
        builder.AddComponentParameter(12, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        builder.AddComponentParameter(13, "PagerContent", (RenderFragment)RenderPager);
        // Stores the created MudTable instance in _table so RenderPager can pass it to VuexyPager.
        builder.AddComponentReferenceCapture(14, r => _table = (MudTable<NameRow>)r);
        builder.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(0);
        builder.AddComponentParameter(1, "Placeholder", "بحث بالاسم...");
        builder.AddComponentParameter(2, "Variant", Variant.Outlined);
        builder.AddComponentParameter(3, "Margin", Margin.Dense);
        builder.AddComponentParameter(4, "Clearable", true);
        builder.AddComponentParameter(5, "Adornment", Adornment.Start);
        builder.AddComponentParameter(6, "AdornmentIcon", Icons.Material.Filled.Search);
        builder.AddComponentParameter(7, "IconSize", Size.Medium);
        // With Immediate on, the value is pushed while typing; the 250 ms debounce waits for a
        // pause before doing so.
        builder.AddComponentParameter(8, "Immediate", true);
        builder.AddComponentParameter(9, "DebounceInterval", 250d);
        builder.AddComponentParameter(10, "Class", "mt-0");
        builder.AddComponentParameter(11, "Style", "max-width:360px;");
        builder.AddComponentParameter(12, "Value", _search);
        // Setting _search through an EventCallback triggers a re-render, which re-reads _filtered
        // and refreshes the table.
        builder.AddComponentParameter(13, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(14);
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(2, "الاسم")));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(3);
        builder.AddComponentParameter(4, "Style", "width:120px;text-align:center;");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(6, "إجراءات")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The first cell holds the name. The second holds the edit and delete buttons, each in its own
    /// AuthorizeView, so a user may see either one, both or neither.
    /// </summary>
    private void RenderRow(RenderTreeBuilder builder, NameRow row)
    {
        builder.OpenComponent<MudTd>(0);
        builder.AddComponentParameter(1, "DataLabel", "الاسم");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddContent(3, row.Name)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(4);
        builder.AddComponentParameter(5, "Style", "text-align:center;");
        builder.AddComponentParameter(6, "ChildContent", (RenderFragment)(b =>
        {
            b.OpenComponent<AuthorizeView>(7);
            b.AddComponentParameter(8, "Policy", EditPerm);
            b.AddComponentParameter(9, "ChildContent", (RenderFragment<AuthenticationState>)(_ => e =>
            {
                e.OpenComponent<MudIconButton>(10);
                e.AddComponentParameter(11, "Icon", Icons.Material.Filled.Edit);
                e.AddComponentParameter(12, "Size", Size.Small);
                e.AddComponentParameter(13, "Color", Color.Primary);
                // The lambda captures this row, so the click acts on the row it was rendered for,
                // not on any later selection.
                e.AddComponentParameter(14, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditAsync(row)));
                e.CloseComponent();
            }));
            b.CloseComponent();

            b.OpenComponent<AuthorizeView>(15);
            b.AddComponentParameter(16, "Policy", DeletePerm);
            b.AddComponentParameter(17, "ChildContent", (RenderFragment<AuthenticationState>)(_ => d =>
            {
                d.OpenComponent<MudIconButton>(18);
                d.AddComponentParameter(19, "Icon", Icons.Material.Filled.Delete);
                d.AddComponentParameter(20, "Size", Size.Small);
                d.AddComponentParameter(21, "Color", Color.Error);
                d.AddComponentParameter(22, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(row)));
                d.CloseComponent();
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderNoRecords(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Class", "pa-4");
        builder.AddComponentParameter(2, "Align", Align.Center);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(4, "لا توجد بيانات")));
        builder.CloseComponent();
    }

    private void RenderPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<VuexyPager<NameRow>>(0);
        builder.AddComponentParameter(1, "Table", _table);
        builder.CloseComponent();
    }

    /// <summary>
    /// Shown instead of the whole page when the ViewPerm policy fails.
    /// </summary>
    private void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", Severity.Warning);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b =>
        {
            b.AddMarkupContent(3, "ليست لديك صلاحية عرض ");
            b.AddContent(4, Title);
            b.AddContent(5, ".");
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// Runs on first initialisation and again each time the parent supplies parameters, so any
    /// change such as a new Route causes a full reload.
    /// </summary>
    protected override async Task OnParametersSetAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        // The flag is true while the API call is pending, so a render during the await shows the
        // table's progress bar.
        _loading = true;
        var res = await Api.ListAsync(Route);
        _loading = false;
        // Each entry's Key becomes the row Id and its Value the Name. On failure the rows stay as
        // they were and the API error, or a fallback message, is shown.
        if (res.IsSuccess && res.Value is not null)
            _rows = [.. res.Value.Select(o => new NameRow { Id = o.Key, Name = o.Value })];
        else
            Snackbar.Add(res.Error ?? "تعذّر تحميل البيانات", Severity.Error);
    }

    /// <summary>
    /// A null id puts the dialog in create mode. Edit passes the row's current id and name as the
    /// starting values.
    /// </summary>
    private Task CreateAsync() => OpenFormAsync(null, null);
    private Task EditAsync(NameRow row) => OpenFormAsync(row.Id, row.Name);

    /// <summary>
    /// The dialog title switches between add and edit wording depending on whether id is null. The
    /// method waits for the dialog to close, then reloads only if it returned a result that was not
    /// canceled, so a cancel leaves the list untouched.
    /// </summary>
    private async Task OpenFormAsync(Guid? id, string? name)
    {
        var parameters = new DialogParameters<ReferenceFormDialog>
        {
            { x => x.Route, Route },
            { x => x.EntityLabel, EntityLabel },
            { x => x.Id, id },
            { x => x.InitialName, name }
        };
        var dialog = await DialogService.ShowAsync<ReferenceFormDialog>(id is null ? $"إضافة {EntityLabel}" : $"تعديل {EntityLabel}", parameters, DialogPresets.Tiny);
        var result = await dialog.Result;
        if (result is not null && !result.Canceled)
            await LoadAsync();
    }

    private async Task DeleteAsync(NameRow row)
    {
        // The message box yields a nullable bool.
        var confirm = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = $"هل تريد حذف \"{row.Name}\"؟",
            YesText = "حذف",
            CancelText = "إلغاء"
        });
        // Only an explicit yes continues. A false from cancel, or a null from dismissing the box,
        // returns without calling the API.
        if (confirm != true)
            return;

        // On success a confirmation is shown and the list is reloaded from the server. On failure
        // the rows are left unchanged and only the error is shown.
        var res = await Api.DeleteAsync(Route, row.Id);
        if (res.IsSuccess)
        {
            Snackbar.Add("تم الحذف بنجاح", Severity.Success);
            await LoadAsync();
        }
        else
            Snackbar.Add(res.Error ?? "تعذّر الحذف", Severity.Error);
    }
}

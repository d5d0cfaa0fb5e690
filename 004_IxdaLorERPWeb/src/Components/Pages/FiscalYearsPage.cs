/*
 * Renders the fiscal-years screen as a hand-built Blazor render tree and loads its rows through
 * the fiscal-year API. OnInitializedAsync fills _rows through LoadAsync, and RenderTable binds
 * that list to a MudTable. The table filters rows against _search, which the toolbar search box
 * writes back. The whole page sits behind one authorization policy, and the add button needs a
 * second one. The add button opens a form dialog and reloads the list only when the dialog ends
 * without being canceled.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/fiscal-years")]
public class FiscalYearsPage : ComponentBase
{
    /// <summary>
    /// The container sets these injected services before the lifecycle methods run, so null! only
    /// silences the compiler.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private IFiscalYearApi Api { get; set; } = null!;

    string? _search;
    /// <summary>
    /// Assigned by the reference capture in RenderTable, then handed to the pager so it can drive
    /// this table's paging.
    /// </summary>
    MudTable<FiscalYearRow> _table = null!;
    List<FiscalYearRow> _rows = new();
    bool _loading;

    /// <summary>
    /// SVG markup for the PageHeader and MudButton icons.
    /// </summary>
    private const string CalendarIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M19,4h-1V2h-2v2H8V2H6v2H5C3.89,4,3.01,4.9,3.01,6L3,20c0,1.1,0.89,2,2,2h14c1.1,0,2-0.9,2-2V6C21,4.9,20.1,4,19,4z M19,20 H5V10h14V20z M9,14H7v-2h2V14z M13,14h-2v-2h2V14z M17,14h-2v-2h2V14z M9,18H7v-2h2V18z M13,18h-2v-2h2V18z M17,18h-2v-2h2V18z\"/></g>";
    private const string AddIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>";

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(2, "السنوات المالية")));
        builder.CloseComponent();

        // Everything but the page title is gated by the view policy, and users without it see only
        // the warning alert.
        builder.OpenComponent<AuthorizeView>(4);
        builder.AddComponentParameter(5, "Policy", "ViewClosethefincialyear");
        builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(91, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(92);
            b.AddComponentParameter(93, "Severity", Severity.Warning);
            b.AddAttribute(94, "ChildContent", (RenderFragment)(c => c.AddMarkupContent(95, "ليست لديك صلاحية عرض السنوات المالية.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(7);
        builder.AddComponentParameter(8, "Icon", CalendarIcon);
        builder.AddComponentParameter(9, "Title", "السنوات المالية");
        builder.AddComponentParameter(10, "Description", "الفترات المحاسبية وحالتها");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(header =>
        {
            // This check sits inside the outer Authorized content, so the add button appears only
            // to users who also pass the add policy.
            header.OpenComponent<AuthorizeView>(12);
            header.AddComponentParameter(13, "Policy", "AddClosethefincialyear");
            header.AddAttribute(14, "ChildContent", (RenderFragment<AuthenticationState>)(_ => b =>
            {
                b.OpenComponent<MudButton>(15);
                b.AddComponentParameter(16, "Variant", Variant.Filled);
                b.AddComponentParameter(17, "Color", Color.Primary);
                b.AddComponentParameter(18, "StartIcon", AddIcon);
                b.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
                b.AddAttribute(20, "ChildContent", (RenderFragment)(c => c.AddMarkupContent(21, "إضافة سنة مالية")));
                b.CloseComponent();
            }));
            header.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(23);
        builder.AddComponentParameter(24, "Elevation", 2);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<FiscalYearRow>>(26);
        builder.AddComponentParameter(27, "Items", _rows);
        // The filter lambda reads _search each time the table filters. The ValueChanged callback
        // below assigns it and, as an EventCallback on this component, triggers a re-render that
        // applies the new text.
        builder.AddComponentParameter(28, "Filter", new Func<FiscalYearRow, bool>(row => RowSearch.Match(row, _search)));
        builder.AddComponentParameter(29, "Hover", true);
        builder.AddComponentParameter(30, "Dense", true);
        builder.AddComponentParameter(31, "Striped", true);
        // True while LoadAsync awaits the API. Blazor renders after the first await in
        // OnInitializedAsync, so the table shows its loading state during the first fetch.
        builder.AddComponentParameter(32, "Loading", _loading);
        builder.AddComponentParameter(33, "RowsPerPage", 10);
        builder.AddComponentParameter(34, "ToolBarContent", (RenderFragment)(b =>
        {
            b.OpenComponent<TableSearch>(35);
            b.AddComponentParameter(36, "Value", _search);
            b.AddComponentParameter(37, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
            b.CloseComponent();
            b.OpenComponent<MudSpacer>(39);
            b.CloseComponent();
        }));
        builder.AddComponentParameter(40, "HeaderContent", (RenderFragment)(b =>
        {
            // AddHeader uses three consecutive sequence numbers, so header starts are spaced by
            // three. For example, 41 uses 41, 42 and 43, and the next header starts at 44. This
            // keeps sequence numbers unique within the fragment for render diffing.
            AddHeader(b, 41, "الرمز");
            AddHeader(b, 44, "من");
            AddHeader(b, 47, "إلى");
            AddHeader(b, 50, "الحالة");
            AddHeader(b, 53, "تاريخ الإقفال");
        }));
        builder.AddComponentParameter(56, "RowTemplate", (RenderFragment<FiscalYearRow>)(context => b =>
        {
            // AddCell also uses three numbers, and each start leaves a fourth unused. Cells at 57,
            // 61 and 65 therefore never overlap, and the status cell after them starts at 69.
            AddCell(b, 57, context.Code);
            AddCell(b, 61, context.StartDate.ToString("yyyy-MM-dd"));
            AddCell(b, 65, context.EndDate.ToString("yyyy-MM-dd"));

            b.OpenComponent<MudTd>(69);
            b.AddAttribute(70, "ChildContent", (RenderFragment)(cell =>
            {
                cell.OpenComponent<MudChip<string>>(71);
                cell.AddComponentParameter(72, "Size", (Size?)Size.Small);
                cell.AddComponentParameter(73, "Variant", (Variant?)Variant.Text);
                // Only a Status of exactly 1 gets the success colour and the first label. Every
                // other value, including unexpected ones, gets the default colour and the second
                // label.
                cell.AddComponentParameter(74, "Color", (Color?)(context.Status == 1 ? Color.Success : Color.Default));
                cell.AddAttribute(75, "ChildContent", (RenderFragment)(chip => chip.AddContent(76, context.Status == 1 ? "مفتوحة" : "مغلقة")));
                cell.CloseComponent();
            }));
            b.CloseComponent();

            // A null ClosedAt shows a dash instead of an empty cell.
            AddCell(b, 78, context.ClosedAt?.ToString("yyyy-MM-dd") ?? "-");
        }));
        builder.AddComponentParameter(81, "NoRecordsContent", (RenderFragment)(b =>
        {
            b.OpenComponent<MudText>(82);
            b.AddComponentParameter(83, "Class", "pa-4");
            b.AddComponentParameter(84, "Align", Align.Center);
            b.AddAttribute(85, "ChildContent", (RenderFragment)(c => c.AddMarkupContent(86, "لا توجد سنوات مالية")));
            b.CloseComponent();
        }));
        builder.AddComponentParameter(87, "PagerContent", (RenderFragment)(b =>
        {
            b.OpenComponent<VuexyPager<FiscalYearRow>>(88);
            b.AddComponentParameter(89, "Table", _table);
            b.CloseComponent();
        }));
        // Captures the rendered MudTable instance into _table, which the PagerContent fragment
        // above passes to the pager.
        builder.AddComponentReferenceCapture(90, value => _table = (MudTable<FiscalYearRow>)value);
        builder.CloseComponent();
    }

    private static void AddHeader(RenderTreeBuilder builder, int sequence, string text)
    {
        builder.OpenComponent<MudTh>(sequence);
        // The fragment closes over sequence and text, so each header keeps its own values when it
        // renders later.
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(b => b.AddMarkupContent(sequence + 2, text)));
        builder.CloseComponent();
    }

    private static void AddCell(RenderTreeBuilder builder, int sequence, string? text)
    {
        builder.OpenComponent<MudTd>(sequence);
        // Unlike AddHeader, AddContent treats text as plain text rather than markup, and a null
        // value renders nothing.
        builder.AddAttribute(sequence + 1, "ChildContent", (RenderFragment)(b => b.AddContent(sequence + 2, text)));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        _loading = true;
        var r = await Api.ListAsync();
        _loading = false;
        // A success with a null Value counts as a failure. On any failure _rows keeps its previous
        // contents, which is an empty list on first load. A fixed fallback message is shown when
        // the result has no error text.
        if (r.IsSuccess && r.Value is not null) _rows = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", Severity.Error);
    }

    private async Task CreateAsync()
    {
        // The dialog receives no parameters, so the form starts empty.
        var parameters = new DialogParameters();
        var dialog = await DialogService.ShowAsync<FiscalYearFormDialog>("إضافة سنة مالية", parameters, DialogPresets.Small);
        var result = await dialog.Result;
        // A null or canceled result skips the reload. Otherwise the whole list is fetched again
        // rather than inserting the new row locally.
        if (result is not null && !result.Canceled) await LoadAsync();
    }
}

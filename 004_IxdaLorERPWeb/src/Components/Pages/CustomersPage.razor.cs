/*
 * Renders the customer list page as a hand-built Blazor render tree: a page title, then content
 * gated by the ViewCustomer policy, with a header holding an add button, a MudTable that pulls
 * pages from ICustomerApi, and a warning alert for users without access. The table calls LoadAsync
 * for each page, which sends the search text and the page position to the API and records
 * MaxNumber for later creates. Add and edit both go through OpenAsync, which shows
 * CustomerFormDialog and reloads the table unless the dialog is canceled. Delete asks for
 * confirmation first and reloads on success. The captured table reference, the search text and
 * MaxNumber are state shared among these handlers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Operations;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// Routable at /customers; there is no markup template, so all output comes from BuildRenderTree
/// and the Build helpers it hands off to.
/// </summary>
[Route("/customers")]
public class CustomersPage : ComponentBase
{
    /// <summary>
    /// Icon values are SVG fragment strings handed straight to the Icon, StartIcon and
    /// AdornmentIcon parameters of the components below.
    /// </summary>
    private const string GroupsIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><g><path d=\"M10.27,12h3.46c0.93,0,1.63-0.83,1.48-1.75l-0.3-1.79C14.67,7.04,13.44,6,12,6S9.33,7.04,9.09,8.47l-0.3,1.79 C8.64,11.17,9.34,12,10.27,12z\"/><path d=\"M1.66,11.11c-0.13,0.26-0.18,0.57-0.1,0.88c0.16,0.69,0.76,1.03,1.53,1c0,0,1.49,0,1.95,0c0.83,0,1.51-0.58,1.51-1.29 c0-0.14-0.03-0.27-0.07-0.4c-0.01-0.03-0.01-0.05,0.01-0.08c0.09-0.16,0.14-0.34,0.14-0.53c0-0.31-0.14-0.6-0.36-0.82 c-0.03-0.03-0.03-0.06-0.02-0.1c0.07-0.2,0.07-0.43,0.01-0.65C6.1,8.69,5.71,8.4,5.27,8.38c-0.03,0-0.05-0.01-0.07-0.03 C5.03,8.14,4.72,8,4.37,8C4.07,8,3.8,8.1,3.62,8.26C3.59,8.29,3.56,8.29,3.53,8.28c-0.14-0.06-0.3-0.09-0.46-0.09 c-0.65,0-1.18,0.49-1.24,1.12c0,0.02-0.01,0.04-0.03,0.06c-0.29,0.26-0.46,0.65-0.41,1.05c0.03,0.22,0.12,0.43,0.25,0.6 C1.67,11.04,1.67,11.08,1.66,11.11z\"/><path d=\"M16.24,13.65c-1.17-0.52-2.61-0.9-4.24-0.9c-1.63,0-3.07,0.39-4.24,0.9C6.68,14.13,6,15.21,6,16.39V18h12v-1.61 C18,15.21,17.32,14.13,16.24,13.65z\"/><path d=\"M1.22,14.58C0.48,14.9,0,15.62,0,16.43V18l4.5,0v-1.61c0-0.83,0.23-1.61,0.63-2.29C4.76,14.04,4.39,14,4,14 C3.01,14,2.07,14.21,1.22,14.58z\"/><path d=\"M22.78,14.58C21.93,14.21,20.99,14,20,14c-0.39,0-0.76,0.04-1.13,0.1c0.4,0.68,0.63,1.46,0.63,2.29V18l4.5,0v-1.57 C24,15.62,23.52,14.9,22.78,14.58z\"/><path d=\"M22,11v-0.5c0-1.1-0.9-2-2-2h-2c-0.42,0-0.65,0.48-0.39,0.81l0.7,0.63C18.12,10.25,18,10.61,18,11c0,1.1,0.9,2,2,2 S22,12.1,22,11z\"/></g></g>";
    private const string PersonAddIcon = "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M13,8c0-2.21-1.79-4-4-4S5,5.79,5,8s1.79,4,4,4S13,10.21,13,8z M11,8c0,1.1-0.9,2-2,2S7,9.1,7,8s0.9-2,2-2S11,6.9,11,8z M1,18v2h16v-2c0-2.66-5.33-4-8-4S1,15.34,1,18z M3,18c0.2-0.71,3.3-2,6-2c2.69,0,5.78,1.28,6,2H3z M20,15v-3h3v-2h-3V7h-2v3h-3v2 h3v3H20z\"/></g>";
    private const string SearchIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>";
    private const string StarIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M12 17.27 18.18 21l-1.64-7.03L22 9.24l-7.19-.61L12 2 9.19 8.63 2 9.24l5.46 4.73L5.82 21z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// Snackbar reports load and delete outcomes, DialogService hosts both the form dialog and the
    /// delete confirmation, and Api serves the list and delete calls.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IDialogService DialogService { get; set; } = default!;
    [Inject] private ICustomerApi Api { get; set; } = default!;

    /// <summary>
    /// Set by the reference capture in BuildTable; the search handlers, OpenAsync and DeleteAsync
    /// reload through it, and BuildPager hands it to the pager.
    /// </summary>
    private MudTable<CustomerRow> _table = default!;
    /// <summary>
    /// Written by the text field's ValueChanged and set to null by the clear button, then read by
    /// LoadAsync on the next reload.
    /// </summary>
    private string? _search;
    /// <summary>
    /// Raised and lowered around the list call in LoadAsync and passed to the table's Loading
    /// parameter whenever BuildTable renders.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Copied from the last successful list result; it stays 0 until a load succeeds, so a create
    /// opened before that starts its form at Number 0.
    /// </summary>
    private int _maxNumber;

    /// <summary>
    /// Sequence numbers identify each frame for Blazor's diffing and must be fixed and distinct
    /// within one builder; nested fragments such as BuildPage get their own builder, so numbering
    /// simply continues across methods.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, "العملاء")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(4);
        builder.AddComponentParameter(5, "Policy", "ViewCustomer");
        // Both fragments ignore the authentication state and return a method group, so either
        // BuildPage or BuildNotAuthorized renders depending on whether the ViewCustomer policy
        // succeeds.
        builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(_ => BuildPage));
        builder.AddAttribute(126, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => BuildNotAuthorized));
        builder.CloseComponent();
    }

    private void BuildPage(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(7);
        builder.AddComponentParameter(8, "Icon", GroupsIcon);
        builder.AddComponentParameter(9, "Title", "العملاء");
        builder.AddComponentParameter(10, "Description", "إدارة العملاء وحدود الائتمان");
        builder.AddAttribute(11, "ChildContent", (RenderFragment)(header =>
        {
            // The add button has its own AuthorizeView, so a user who can view customers but fails
            // AddCustomer sees the header without it.
            header.OpenComponent<AuthorizeView>(12);
            header.AddComponentParameter(13, "Policy", "AddCustomer");
            header.AddAttribute(14, "ChildContent", (RenderFragment<AuthenticationState>)(_ => button =>
            {
                button.OpenComponent<MudButton>(15);
                button.AddComponentParameter(16, "Variant", Variant.Filled);
                button.AddComponentParameter(17, "Color", Color.Primary);
                button.AddComponentParameter(18, "StartIcon", PersonAddIcon);
                button.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
                button.AddAttribute(20, "ChildContent", (RenderFragment)(text => text.AddContent(21, "إضافة عميل")));
                button.CloseComponent();
            }));
            header.CloseComponent();
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(23);
        builder.AddComponentParameter(24, "Elevation", 2);
        builder.AddAttribute(25, "ChildContent", (RenderFragment)BuildTable);
        builder.CloseComponent();
    }

    private void BuildTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<CustomerRow>>(26);
        // The table owns paging and calls LoadAsync with its current page state whenever it needs
        // data, including after every ReloadServerData.
        builder.AddComponentParameter(27, "ServerData", new Func<TableState, CancellationToken, Task<TableData<CustomerRow>>>(LoadAsync));
        builder.AddComponentParameter(28, "Hover", true);
        builder.AddComponentParameter(29, "Dense", true);
        builder.AddComponentParameter(30, "Striped", true);
        builder.AddComponentParameter(31, "Loading", _loading);
        builder.AddComponentParameter(32, "ToolBarContent", (RenderFragment)BuildToolBar);
        builder.AddComponentParameter(50, "HeaderContent", (RenderFragment)BuildHeader);
        // Each row's CustomerRow is captured by this fragment, so the edit and delete buttons
        // built in BuildRow act on that exact row.
        builder.AddComponentParameter(71, "RowTemplate", (RenderFragment<CustomerRow>)(row => rowBuilder => BuildRow(rowBuilder, row)));
        builder.AddComponentParameter(116, "NoRecordsContent", (RenderFragment)BuildNoRecords);
        builder.AddComponentParameter(122, "PagerContent", (RenderFragment)BuildPager);
        builder.AddComponentReferenceCapture(125, table => _table = (MudTable<CustomerRow>)table);
        builder.CloseComponent();
    }

    private void BuildToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTextField<string>>(33);
        builder.AddComponentParameter(34, "Placeholder", "بحث بالاسم أو الرقم أو الهاتف...");
        builder.AddComponentParameter(35, "Variant", Variant.Outlined);
        builder.AddComponentParameter(36, "Margin", Margin.Dense);
        builder.AddComponentParameter(37, "Clearable", true);
        builder.AddComponentParameter(38, "Adornment", Adornment.Start);
        builder.AddComponentParameter(39, "AdornmentIcon", SearchIcon);
        builder.AddComponentParameter(40, "Immediate", false);
        // After typing pauses for 400 ms, OnDebounceIntervalElapsed fires; its handler ignores the
        // passed text and reloads, and LoadAsync then reads whatever ValueChanged stored in
        // _search.
        builder.AddComponentParameter(41, "DebounceInterval", 400d);
        builder.AddComponentParameter(42, "OnDebounceIntervalElapsed", EventCallback.Factory.Create<string>(this, new Func<string, Task>(_ => _table.ReloadServerData())));
        builder.AddComponentParameter(43, "OnClearButtonClick", EventCallback.Factory.Create<MouseEventArgs>(this, () =>
        {
            // The clear handler resets _search itself before reloading so the next LoadAsync sends
            // no search text; the lambda is synchronous, so the reload is started without being
            // awaited.
            _search = null;
            _table.ReloadServerData();
        }));
        builder.AddComponentParameter(44, "Class", "mt-0");
        builder.AddComponentParameter(45, "Style", "max-width:360px;");
        builder.AddComponentParameter(46, "Value", _search);
        builder.AddComponentParameter(47, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => _search = value)));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(49);
        builder.CloseComponent();
    }

    private void BuildHeader(RenderTreeBuilder builder)
    {
        // Start numbers are spaced three or four apart because AddHeaderCell uses the start and
        // the next two numbers in this builder.
        AddHeaderCell(builder, 51, "الرقم", null);
        AddHeaderCell(builder, 54, "الاسم", null);
        AddHeaderCell(builder, 57, "الهاتف", null);
        AddHeaderCell(builder, 60, "حد الائتمان", null);
        AddHeaderCell(builder, 64, "مميّز", null);
        AddHeaderCell(builder, 67, "إجراءات", "width:120px;text-align:center;");
    }

    /// <summary>
    /// Uses sequence for the MudTh, sequence + 1 for the optional Style and sequence + 2 for the
    /// content; sequence + 3 lives inside the nested content fragment with its own numbering. For
    /// example, start 67 with a style gives frames 67, 68 and 69, with the text at 70 inside.
    /// </summary>
    private static void AddHeaderCell(RenderTreeBuilder builder, int sequence, string text, string? style)
    {
        builder.OpenComponent<MudTh>(sequence);
        // Cells passed a null style get no Style parameter at all.
        if (style != null)
        {
            builder.AddComponentParameter(sequence + 1, "Style", style);
        }
        builder.AddAttribute(sequence + 2, "ChildContent", (RenderFragment)(cell => cell.AddContent(sequence + 3, text)));
        builder.CloseComponent();
    }

    /// <summary>
    /// Builds six cells in the same column order as BuildHeader, reading each value from the row
    /// captured by the RowTemplate.
    /// </summary>
    private void BuildRow(RenderTreeBuilder builder, CustomerRow context)
    {
        builder.OpenComponent<MudTd>(72);
        builder.AddAttribute(73, "ChildContent", (RenderFragment)(cell => cell.AddContent(74, context.Number)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(76);
        builder.AddAttribute(77, "ChildContent", (RenderFragment)(cell => cell.AddContent(78, context.Name)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(80);
        builder.AddAttribute(81, "ChildContent", (RenderFragment)(cell => cell.AddContent(82, context.PhoneNumber)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(84);
        // The amount cell is forced left-to-right and left-aligned, so the text from Fmt.Money
        // keeps that order whatever the surrounding text direction.
        builder.AddComponentParameter(85, "Style", "direction:ltr;text-align:left;");
        builder.AddAttribute(86, "ChildContent", (RenderFragment)(cell => cell.AddContent(87, Fmt.Money(context.AllowedValue))));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(89);
        builder.AddAttribute(90, "ChildContent", (RenderFragment)(cell =>
        {
            // A customer that is not VIP still gets the cell, only empty, so the columns stay
            // aligned.
            if (context.IsVIP)
            {
                cell.OpenComponent<MudIcon>(91);
                cell.AddComponentParameter(92, "Icon", StarIcon);
                cell.AddComponentParameter(93, "Color", Color.Warning);
                cell.AddComponentParameter(94, "Size", Size.Small);
                cell.CloseComponent();
            }
        }));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(96);
        builder.AddComponentParameter(97, "Style", "text-align:center;");
        builder.AddAttribute(98, "ChildContent", (RenderFragment)(cell =>
        {
            // Edit and delete each sit in their own AuthorizeView, so a user may see either
            // button, both or neither depending on EditCustomer and DeleteCustomer.
            cell.OpenComponent<AuthorizeView>(99);
            cell.AddComponentParameter(100, "Policy", "EditCustomer");
            cell.AddAttribute(101, "ChildContent", (RenderFragment<AuthenticationState>)(_ => button =>
            {
                button.OpenComponent<MudIconButton>(102);
                button.AddComponentParameter(103, "Icon", EditIcon);
                button.AddComponentParameter(104, "Size", Size.Small);
                button.AddComponentParameter(105, "Color", Color.Primary);
                // The lambda closes over this row's context, so a click passes exactly this
                // customer to EditAsync.
                button.AddComponentParameter(106, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditAsync(context)));
                button.CloseComponent();
            }));
            cell.CloseComponent();

            cell.OpenComponent<AuthorizeView>(108);
            cell.AddComponentParameter(109, "Policy", "DeleteCustomer");
            cell.AddAttribute(110, "ChildContent", (RenderFragment<AuthenticationState>)(_ => button =>
            {
                button.OpenComponent<MudIconButton>(111);
                button.AddComponentParameter(112, "Icon", DeleteIcon);
                button.AddComponentParameter(113, "Size", Size.Small);
                button.AddComponentParameter(114, "Color", Color.Error);
                button.AddComponentParameter(115, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context)));
                button.CloseComponent();
            }));
            cell.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void BuildNoRecords(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudText>(117);
        builder.AddComponentParameter(118, "Class", "pa-4");
        builder.AddComponentParameter(119, "Align", Align.Center);
        builder.AddAttribute(120, "ChildContent", (RenderFragment)(text => text.AddContent(121, "لا يوجد عملاء")));
        builder.CloseComponent();
    }

    private void BuildPager(RenderTreeBuilder builder)
    {
        // The pager receives whatever table reference _table holds when this fragment renders.
        builder.OpenComponent<VuexyPager<CustomerRow>>(123);
        builder.AddComponentParameter(124, "Table", _table);
        builder.CloseComponent();
    }

    private void BuildNotAuthorized(RenderTreeBuilder builder)
    {
        // Shown instead of the whole page when the ViewCustomer policy fails; no data is loaded in
        // this branch because the table is never rendered.
        builder.OpenComponent<MudAlert>(127);
        builder.AddComponentParameter(128, "Severity", Severity.Warning);
        builder.AddAttribute(129, "ChildContent", (RenderFragment)(text => text.AddContent(130, "ليست لديك صلاحية عرض العملاء.")));
        builder.CloseComponent();
    }

    /// <summary>
    /// TableState.Page is zero-based, while the filter's CurrentPage is one-based. For example, the
    /// table's first page 0 with PageSize 10 is requested as CurrentPage 1, PageSize 10.
    /// </summary>
    private async Task<TableData<CustomerRow>> LoadAsync(TableState state, CancellationToken ct)
    {
        _loading = true;
        var result = await Api.ListAsync(new CustomerFilter
        {
            Search = _search,
            CurrentPage = state.Page + 1,
            PageSize = state.PageSize
        }, ct);
        _loading = false;

        // A failed call, or a success with no value, shows the API's error or a fixed fallback
        // text and hands the table an empty page with TotalItems 0, so it shows its no-records
        // content.
        if (!result.IsSuccess || result.Value == null)
        {
            Snackbar.Add(result.Error ?? "تعذّر التحميل", Severity.Error);
            return new TableData<CustomerRow> { Items = Array.Empty<CustomerRow>(), TotalItems = 0 };
        }

        // Refreshed on every successful load, so CreateAsync uses MaxNumber from the most recent
        // fetch.
        _maxNumber = result.Value.MaxNumber;
        // TotalItems comes from Total rather than from the count of Items, so paging can span
        // pages beyond the one just fetched.
        return new TableData<CustomerRow> { Items = result.Value.Customers, TotalItems = result.Value.Total };
    }

    /// <summary>A new customer starts from the list's MaxNumber, the next customer number.</summary>
    private Task CreateAsync() => OpenAsync(null, new CustomerForm { Number = _maxNumber });

    /// <summary>
    /// Copies the row's fields into a new form for the dialog. A StartDate still at DateTime's
    /// default value is replaced with the current local time.
    /// </summary>
    private Task EditAsync(CustomerRow row) => OpenAsync(row.Id, new CustomerForm
    {
        Name = row.Name,
        Number = row.Number,
        PhoneNumber = row.PhoneNumber,
        SecondPhoneNumber = row.SecondPhoneNumber,
        AllowedValue = row.AllowedValue,
        MaximumPaymentPeriod = row.MaximumPaymentPeriod,
        IsVIP = row.IsVIP,
        IsActive = row.IsActive,
        Email = row.Email,
        Note = row.Note,
        DefaultSaleType = row.DefaultSaleType,
        StartDate = row.StartDate == default ? DateTime.Now : row.StartDate
    });

    /// <summary>
    /// A null id means create and picks the add title; a value means edit. The dialog result is
    /// awaited, and the table reloads only when a result exists and was not canceled, so closing
    /// without saving leaves the list as it was.
    /// </summary>
    private async Task OpenAsync(Guid? id, CustomerForm? existing)
    {
        var parameters = new DialogParameters<CustomerFormDialog>
        {
            { x => x.Id, id },
            { x => x.Existing, existing }
        };

        var dialog = await DialogService.ShowAsync<CustomerFormDialog>(
            id is null ? "إضافة عميل" : "تعديل عميل", parameters, DialogPresets.Medium);
        var result = await dialog.Result;
        if (result != null && !result.Canceled)
        {
            await _table.ReloadServerData();
        }
    }

    private async Task DeleteAsync(CustomerRow row)
    {
        var confirmed = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = "هل تريد حذف \"" + row.Name + "\"؟",
            YesText = "حذف",
            CancelText = "إلغاء"
        });
        // ShowMessageBoxAsync yields a nullable bool; anything but true, whether false or null,
        // returns here without calling the API.
        if (confirmed != true)
        {
            return;
        }

        // Passes default as the cancellation token, so nothing on this page can cancel the delete
        // once it is sent.
        var result = await Api.DeleteAsync(row.Id, default);
        // On success the table reloads so the removed row drops out. On failure the list is left
        // untouched and the API's error, or a fallback text, is shown.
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

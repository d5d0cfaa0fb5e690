/*
 * Builds the users page markup in code: a page title, then an AuthorizeView on the ViewUser policy
 * that shows either the header and table or a warning alert. The table binds to the _rows list,
 * the _search text and the _loading flag, which are owned by the other part of this partial class.
 * Each fragment method here fills one slot of the table: toolbar, header, rows, empty text and
 * pager. The add, edit and delete buttons each sit inside their own AuthorizeView policy and send
 * clicks to CreateAsync, EditAsync and DeleteAsync. Every EventCallback is created with this page
 * as its receiver, so the page re-renders after each handler runs.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/users")]
public partial class UsersPage : ComponentBase
{
    /// <summary>
    /// SVG inner markup passed to icon parameters, kept as constants so every render reuses the
    /// same string.
    /// </summary>
    private const string UsersIcon = "<g><path d=\"M0,0h24v24H0V0z\" fill=\"none\"/></g><g><g><circle cx=\"10\" cy=\"8\" r=\"4\"/><path d=\"M10.67,13.02C10.45,13.01,10.23,13,10,13c-2.42,0-4.68,0.67-6.61,1.82C2.51,15.34,2,16.32,2,17.35V20h9.26 C10.47,18.87,10,17.49,10,16C10,14.93,10.25,13.93,10.67,13.02z\"/><path d=\"M20.75,16c0-0.22-0.03-0.42-0.06-0.63l1.14-1.01l-1-1.73l-1.45,0.49c-0.32-0.27-0.68-0.48-1.08-0.63L18,11h-2l-0.3,1.49 c-0.4,0.15-0.76,0.36-1.08,0.63l-1.45-0.49l-1,1.73l1.14,1.01c-0.03,0.21-0.06,0.41-0.06,0.63s0.03,0.42,0.06,0.63l-1.14,1.01 l1,1.73l1.45-0.49c0.32,0.27,0.68,0.48,1.08,0.63L16,21h2l0.3-1.49c0.4-0.15,0.76-0.36,1.08-0.63l1.45,0.49l1-1.73l-1.14-1.01 C20.72,16.42,20.75,16.22,20.75,16z M17,18c-1.1,0-2-0.9-2-2s0.9-2,2-2s2,0.9,2,2S18.1,18,17,18z\"/></g></g>";
    private const string AddUserIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15 12c2.21 0 4-1.79 4-4s-1.79-4-4-4-4 1.79-4 4 1.79 4 4 4zm-9-2V7H4v3H1v2h3v3h2v-3h3v-2H6zm9 4c-2.67 0-8 1.34-8 4v2h16v-2c0-2.66-5.33-4-8-4z\"/>";
    private const string EditIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>";
    private const string DeleteIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>";

    /// <summary>
    /// Sequence numbers here and in every fragment below are fixed literals so Blazor's diff can
    /// match frames across renders. Replacing them with computed values, or repeating one within a
    /// method, would break that matching. The page title is emitted outside the AuthorizeView, so
    /// it is set even for users who fail the ViewUser policy.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "المستخدمون")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewUser");
        // The AuthenticationState argument is ignored, and both branches return a method group as
        // the fragment, so the content depends only on whether the policy passed.
        builder.AddComponentParameter(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderContent));
        builder.AddComponentParameter(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
        builder.CloseComponent();
    }

    private void RenderContent(RenderTreeBuilder builder)
    {
        // Renders the header first, then the table wrapped in an elevated paper, so the add button
        // appears above the list.
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Icon", UsersIcon);
        builder.AddComponentParameter(2, "Title", "المستخدمون");
        builder.AddComponentParameter(3, "Description", "إدارة مستخدمي النظام وصلاحياتهم");
        // Header actions are passed as the header's child content, so the add button renders
        // inside PageHeader.
        builder.AddComponentParameter(4, "ChildContent", (RenderFragment)RenderHeaderActions);
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(5);
        builder.AddComponentParameter(6, "Elevation", 2);
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderTable);
        builder.CloseComponent();
    }

    private void RenderHeaderActions(RenderTreeBuilder builder)
    {
        // This nested AuthorizeView means a user who may view but lacks AddUser sees the header
        // without the add button.
        builder.OpenComponent<AuthorizeView>(0);
        builder.AddComponentParameter(1, "Policy", "AddUser");
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudButton>(3);
            b.AddComponentParameter(4, "Variant", Variant.Filled);
            b.AddComponentParameter(5, "Color", Color.Primary);
            b.AddComponentParameter(6, "StartIcon", AddUserIcon);
            // CreateAsync opens the form dialog with no id, which the dialog treats as a new user.
            b.AddComponentParameter(7, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(CreateAsync)));
            b.AddComponentParameter(8, "ChildContent", (RenderFragment)(c => c.AddContent(9, "إضافة مستخدم")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderTable(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTable<KeyValueOption>>(0);
        // LoadAsync replaces _rows with a new list, and that new reference, passed on the next
        // render, is what refreshes the table.
        builder.AddComponentParameter(1, "Items", _rows);
        // The filter lambda reads _search each time it runs, so typing in the toolbar narrows the
        // rows on the re-render that follows.
        builder.AddComponentParameter(2, "Filter", new Func<KeyValueOption, bool>(row => RowSearch.Match(row, _search)));
        builder.AddComponentParameter(3, "Hover", true);
        builder.AddComponentParameter(4, "Dense", true);
        builder.AddComponentParameter(5, "Striped", true);
        builder.AddComponentParameter(6, "Loading", _loading);
        // For example, 25 matching rows are shown as pages of 10, 10 and 5.
        builder.AddComponentParameter(7, "RowsPerPage", 10);
        builder.AddComponentParameter(8, "ToolBarContent", (RenderFragment)RenderToolBar);
        builder.AddComponentParameter(9, "HeaderContent", (RenderFragment)RenderHeader);
        // Each row renders through RenderRow with its own KeyValueOption captured, so that row's
        // buttons act only on it.
        builder.AddComponentParameter(10, "RowTemplate", (RenderFragment<KeyValueOption>)(row => b => RenderRow(b, row)));
        builder.AddComponentParameter(11, "NoRecordsContent", (RenderFragment)RenderNoRecords);
        builder.AddComponentParameter(12, "PagerContent", (RenderFragment)RenderPager);
        // The reference capture comes after all parameters because the builder accepts parameters
        // only directly after the component frame. It stores the table instance in _table for the
        // pager.
        builder.AddComponentReferenceCapture(13, reference => _table = (MudTable<KeyValueOption>)reference);
        builder.CloseComponent();
    }

    private void RenderToolBar(RenderTreeBuilder builder)
    {
        builder.OpenComponent<TableSearch>(0);
        builder.AddComponentParameter(1, "Value", _search);
        // The handler only assigns the text. The re-render triggered through the EventCallback
        // receiver then applies the table Filter again.
        builder.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, new Action<string>(value => { _search = value; })));
        builder.CloseComponent();

        builder.OpenComponent<MudSpacer>(3);
        builder.CloseComponent();
    }

    private void RenderHeader(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudTh>(0);
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, "الاسم")));
        builder.CloseComponent();

        builder.OpenComponent<MudTh>(3);
        // The fixed width and centering line up with the centered action cell in RenderRow.
        builder.AddComponentParameter(4, "Style", "width:120px;text-align:center;");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(b => b.AddContent(6, "إجراءات")));
        builder.CloseComponent();
    }

    private void RenderRow(RenderTreeBuilder builder, KeyValueOption row)
    {
        builder.OpenComponent<MudTd>(0);
        // The cell shows row.Value, while row.Key identifies the user for edit and delete.
        builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, row.Value)));
        builder.CloseComponent();

        builder.OpenComponent<MudTd>(3);
        builder.AddComponentParameter(4, "Style", "text-align:center;");
        builder.AddComponentParameter(5, "ChildContent", (RenderFragment)(b =>
        {
            // Edit and delete each get their own AuthorizeView, so a user sees either, both or
            // neither, depending on the EditUser and DeleteUser policies.
            b.OpenComponent<AuthorizeView>(6);
            b.AddComponentParameter(7, "Policy", "EditUser");
            b.AddComponentParameter(8, "ChildContent", (RenderFragment<AuthenticationState>)(_ => c =>
            {
                c.OpenComponent<MudIconButton>(9);
                c.AddComponentParameter(10, "Icon", EditIcon);
                c.AddComponentParameter(11, "Size", Size.Small);
                c.AddComponentParameter(12, "Color", Color.Primary);
                // The closure captures row, so the click edits the user whose Key this row holds.
                c.AddComponentParameter(13, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => EditAsync(row))));
                c.CloseComponent();
            }));
            b.CloseComponent();

            b.OpenComponent<AuthorizeView>(14);
            b.AddComponentParameter(15, "Policy", "DeleteUser");
            b.AddComponentParameter(16, "ChildContent", (RenderFragment<AuthenticationState>)(_ => c =>
            {
                c.OpenComponent<MudIconButton>(17);
                c.AddComponentParameter(18, "Icon", DeleteIcon);
                c.AddComponentParameter(19, "Size", Size.Small);
                c.AddComponentParameter(20, "Color", Color.Error);
                // DeleteAsync asks for confirmation before calling the API, so a single click here
                // does not remove anything by itself.
                c.AddComponentParameter(21, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, new Func<Task>(() => DeleteAsync(row))));
                c.CloseComponent();
            }));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderNoRecords(RenderTreeBuilder builder)
    {
        // Shown by the table when _rows is empty or when the search filter matches no row.
        builder.OpenComponent<MudText>(0);
        builder.AddComponentParameter(1, "Class", "pa-4");
        builder.AddComponentParameter(2, "Align", Align.Center);
        builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(b => b.AddContent(4, "لا يوجد مستخدمون")));
        builder.CloseComponent();
    }

    private void RenderPager(RenderTreeBuilder builder)
    {
        builder.OpenComponent<VuexyPager<KeyValueOption>>(0);
        // Passes the table instance captured in RenderTable so the pager works against that
        // table's paging.
        builder.AddComponentParameter(1, "Table", _table);
        builder.CloseComponent();
    }

    private void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        // Rendered instead of the whole header and table when the ViewUser policy fails.
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", Severity.Warning);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(b => b.AddContent(3, "ليست لديك صلاحية عرض المستخدمين.")));
        builder.CloseComponent();
    }
}

/*
 * Lists the records returned by IDepartmentApi in a MudBlazor table, and lets users add, edit and
 * delete them behind authorization policies. OnInitializedAsync calls LoadAsync, which fills _rows
 * and toggles _loading; each render of the hand-built render tree reads these fields and also
 * reads _search and _table. Create and edit open DepartmentFormDialog and reload the list when the
 * dialog is not canceled. Delete first asks for confirmation, then calls the API and reloads on
 * success. Load and delete failures are reported through the snackbar.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using IxdaLor.ERP.Web.Components.Admin;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Admin;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/departments")]
public class DepartmentsPage : ComponentBase
{
    /// <summary>
    /// LoadAsync replaces this list as a whole, and only on success. A failed load keeps the
    /// previous rows. It starts empty, so the table renders with no rows until the first load
    /// finishes.
    /// </summary>
    private List<KeyValueOption> _rows = new();
    /// <summary>
    /// TableSearch's ValueChanged writes this value, and the table's Filter reads it for every row
    /// on each render.
    /// </summary>
    private string? _search;
    /// <summary>
    /// The reference capture assigns this field, and it is handed to the pager so the pager can
    /// work against the live table instance.
    /// </summary>
    private MudBlazor.MudTable<KeyValueOption> _table = default!;
    /// <summary>
    /// Passed to the table's Loading parameter. It is true only while ListAsync is awaited, and the
    /// render that happens at that await shows the table as loading.
    /// </summary>
    private bool _loading;

    [Inject] private MudBlazor.ISnackbar Snackbar { get; set; } = default!;
    [Inject] private MudBlazor.IDialogService DialogService { get; set; } = default!;
    [Inject] private IDepartmentApi Api { get; set; } = default!;

    /// <summary>
    /// Sequence numbers must be constant and unique within one builder so the diff can match
    /// frames. Each nested RenderFragment gets its own builder, which is why those fragments
    /// restart at 0.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, "الفروع")));
        builder.CloseComponent();

        // The ViewDepartment policy decides between the two fragments. The header, table and every
        // action are built only inside Authorized.
        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "ViewDepartment");
        // The local function RenderPage converts to a RenderFragment. The authentication state
        // argument is ignored because the nested AuthorizeViews check their own policies.
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderPage));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudBlazor.MudAlert>(0);
            b.AddComponentParameter(1, "Severity", MudBlazor.Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(0, "ليست لديك صلاحية عرض الفروع.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        void RenderPage(RenderTreeBuilder b)
        {
            b.OpenComponent<PageHeader>(0);
            b.AddComponentParameter(1, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M20 4H4v2h16V4zm1 10v-2l-1-5H4l-1 5v2h1v6h10v-6h4v6h2v-6h1zm-9 4H6v-4h6v4z\"/>");
            b.AddComponentParameter(2, "Title", "الفروع");
            b.AddComponentParameter(3, "Description", "إدارة فروع وأقسام المنشأة");
            b.AddAttribute(4, "ChildContent", (RenderFragment)(h =>
            {
                // Only users who pass AddDepartment see the add button. Everyone else gets the
                // header without it.
                h.OpenComponent<AuthorizeView>(0);
                h.AddComponentParameter(1, "Policy", "AddDepartment");
                h.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => btn =>
                {
                    btn.OpenComponent<MudBlazor.MudButton>(0);
                    btn.AddComponentParameter(1, "Variant", MudBlazor.Variant.Filled);
                    btn.AddComponentParameter(2, "Color", MudBlazor.Color.Primary);
                    btn.AddComponentParameter(3, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                    // Because this page is the receiver, the page re-renders when CreateAsync
                    // completes, after any reload.
                    btn.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, CreateAsync));
                    btn.AddAttribute(5, "ChildContent", (RenderFragment)(t => t.AddContent(0, "إضافة فرع")));
                    btn.CloseComponent();
                }));
                h.CloseComponent();
            }));
            b.CloseComponent();

            // Numbering continues from 5 because this component is a sibling of PageHeader in the
            // same builder b.
            b.OpenComponent<MudBlazor.MudPaper>(5);
            b.AddComponentParameter(6, "Elevation", 2);
            b.AddAttribute(7, "ChildContent", (RenderFragment)(p =>
            {
                p.OpenComponent<MudBlazor.MudTable<KeyValueOption>>(0);
                // Passes whatever list _rows holds at render time. After LoadAsync swaps the list,
                // the next render hands the table the new one.
                p.AddComponentParameter(1, "Items", _rows);
                // Filtering runs client-side over the loaded rows. Typing narrows what is shown
                // without another API call.
                p.AddComponentParameter(2, "Filter", new Func<KeyValueOption, bool>(row => RowSearch.Match(row, _search)));
                p.AddComponentParameter(3, "Hover", true);
                p.AddComponentParameter(4, "Dense", true);
                p.AddComponentParameter(5, "Striped", true);
                p.AddComponentParameter(6, "Loading", _loading);
                p.AddComponentParameter(7, "RowsPerPage", 10);
                p.AddComponentParameter(8, "ToolBarContent", (RenderFragment)(t =>
                {
                    t.OpenComponent<TableSearch>(0);
                    t.AddComponentParameter(1, "Value", _search);
                    // The callback only stores the text. Since this page is the receiver, the page
                    // re-renders, and that re-runs the Filter with the new value.
                    t.AddComponentParameter(2, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _search = value));
                    t.CloseComponent();
                    t.OpenComponent<MudBlazor.MudSpacer>(3);
                    t.CloseComponent();
                }));
                p.AddComponentParameter(9, "HeaderContent", (RenderFragment)(t =>
                {
                    t.OpenComponent<MudBlazor.MudTh>(0);
                    t.AddAttribute(1, "ChildContent", (RenderFragment)(c => c.AddContent(0, "الاسم")));
                    t.CloseComponent();
                    t.OpenComponent<MudBlazor.MudTh>(2);
                    t.AddComponentParameter(3, "Style", "width:120px;text-align:center;");
                    t.AddAttribute(4, "ChildContent", (RenderFragment)(c => c.AddContent(0, "إجراءات")));
                    t.CloseComponent();
                }));
                // The table calls this once per row with that row as context. It shows the row's
                // Value and two action buttons, each gated by its own policy.
                p.AddComponentParameter(10, "RowTemplate", (RenderFragment<KeyValueOption>)(context => r =>
                {
                    r.OpenComponent<MudBlazor.MudTd>(0);
                    r.AddAttribute(1, "ChildContent", (RenderFragment)(c => c.AddContent(0, context.Value)));
                    r.CloseComponent();
                    r.OpenComponent<MudBlazor.MudTd>(2);
                    r.AddComponentParameter(3, "Style", "text-align:center;");
                    r.AddAttribute(4, "ChildContent", (RenderFragment)(c =>
                    {
                        c.OpenComponent<AuthorizeView>(0);
                        c.AddComponentParameter(1, "Policy", "EditDepartment");
                        c.AddAttribute(2, "ChildContent", (RenderFragment<AuthenticationState>)(_ => e =>
                        {
                            e.OpenComponent<MudBlazor.MudIconButton>(0);
                            e.AddComponentParameter(1, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>");
                            e.AddComponentParameter(2, "Size", MudBlazor.Size.Small);
                            e.AddComponentParameter(3, "Color", MudBlazor.Color.Primary);
                            // The lambda closes over this row's context, so each button edits or
                            // deletes its own record.
                            e.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditAsync(context)));
                            e.CloseComponent();
                        }));
                        c.CloseComponent();
                        c.OpenComponent<AuthorizeView>(3);
                        // A user may hold EditDepartment without DeleteDepartment, or the other
                        // way round. Each button appears on its own.
                        c.AddComponentParameter(4, "Policy", "DeleteDepartment");
                        c.AddAttribute(5, "ChildContent", (RenderFragment<AuthenticationState>)(_ => d =>
                        {
                            d.OpenComponent<MudBlazor.MudIconButton>(0);
                            d.AddComponentParameter(1, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                            d.AddComponentParameter(2, "Size", MudBlazor.Size.Small);
                            d.AddComponentParameter(3, "Color", MudBlazor.Color.Error);
                            d.AddComponentParameter(4, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteAsync(context)));
                            d.CloseComponent();
                        }));
                        c.CloseComponent();
                    }));
                    r.CloseComponent();
                }));
                p.AddComponentParameter(11, "NoRecordsContent", (RenderFragment)(t =>
                {
                    t.OpenComponent<MudBlazor.MudText>(0);
                    t.AddComponentParameter(1, "Class", "pa-4");
                    t.AddComponentParameter(2, "Align", MudBlazor.Align.Center);
                    t.AddAttribute(3, "ChildContent", (RenderFragment)(c => c.AddContent(0, "لا توجد فروع")));
                    t.CloseComponent();
                }));
                p.AddComponentParameter(12, "PagerContent", (RenderFragment)(t =>
                {
                    t.OpenComponent<VuexyPager<KeyValueOption>>(0);
                    t.AddComponentParameter(1, "Table", _table);
                    t.CloseComponent();
                }));
                p.AddComponentReferenceCapture(13, table => _table = (MudBlazor.MudTable<KeyValueOption>)table);
                p.CloseComponent();
            }));
            b.CloseComponent();
        }
    }

    /// <summary>
    /// The first load runs before the component is usable; the table starts empty and shows as
    /// loading while it waits.
    /// </summary>
    protected override async Task OnInitializedAsync() => await LoadAsync();

    private async Task LoadAsync()
    {
        _loading = true;
        var r = await Api.ListAsync();
        _loading = false;
        // A successful result with a null Value still counts as a failure. For example, an error
        // result with a null Error shows the fallback load message and leaves _rows as it was.
        if (r.IsSuccess && r.Value is not null) _rows = r.Value;
        else Snackbar.Add(r.Error ?? "تعذّر التحميل", MudBlazor.Severity.Error);
    }

    /// <summary>
    /// A null id tells the dialog it is creating a new entry; EditAsync passes the row's Key as the
    /// id, and the dialog loads the branch by it.
    /// </summary>
    private Task CreateAsync() => OpenAsync(null);
    private Task EditAsync(KeyValueOption row) => OpenAsync(row.Key);

    /// <summary>
    /// A null id gives the add title and a non-null id gives the edit title. Only a non-null,
    /// non-canceled result triggers a reload, so closing the dialog changes nothing.
    /// </summary>
    private async Task OpenAsync(Guid? id)
    {
        var parameters = new MudBlazor.DialogParameters<DepartmentFormDialog>
        {
            { x => x.Id, id }
        };
        var dialog = await DialogService.ShowAsync<DepartmentFormDialog>(
            id is null ? "إضافة فرع" : "تعديل فرع", parameters, DialogPresets.Small);
        var result = await dialog.Result;
        // The list is fetched again instead of patched locally, so the table reflects what the API
        // now returns.
        if (result is not null && !result.Canceled) await LoadAsync();
    }

    private async Task DeleteAsync(KeyValueOption row)
    {
        // The result is a nullable bool. Dismissing the box without choosing can give null.
        var confirmed = await DialogService.ShowMessageBoxAsync(new MudBlazor.MessageBoxOptions
        {
            Title = "تأكيد الحذف", Message = $"هل تريد حذف \"{row.Value}\"؟",
            YesText = "حذف", CancelText = "إلغاء"
        });
        // Only an explicit true goes on to delete. Both false and null stop here with no API call.
        if (confirmed != true) return;
        var r = await Api.DeleteAsync(row.Key);
        // On success a toast is shown and the list is reloaded, so the deleted row disappears. On
        // failure the rows stay and the API's error text, or a fallback message, is shown.
        if (r.IsSuccess) { Snackbar.Add("تم الحذف", MudBlazor.Severity.Success); await LoadAsync(); }
        else Snackbar.Add(r.Error ?? "تعذّر الحذف", MudBlazor.Severity.Error);
    }
}

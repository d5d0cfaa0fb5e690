/*
 * Renders the categories page as a hand-built Blazor render tree with a title, a header that holds
 * an add button, and a panel. The panel shows a spinner, an empty-state message, or one tree node
 * per root category. On initialization it asks the category API for the children of a null parent
 * and maps each key/value pair to a level-1 node. Adding opens a name dialog, creates a level-1
 * category, then reloads every root from the API. A deletion reported by a child node removes that
 * root from the local list without a reload. The render tree reads all its state from _roots and
 * _loading.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Reference;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Categories;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// شجرة الفئات ثلاثية المستوى (فئة ← فرع ← فرعي) مع إضافة فئة رئيسية
/// </summary>
[Route("/categories")]
public class CategoriesPage : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ICategoryApi Api { get; set; } = null!;

    /// <summary>
    /// Holds only top-level nodes. A successful load replaces the whole list, and a delete changes
    /// it in place.
    /// </summary>
    private List<CategoryNode> _roots = new();
    /// <summary>
    /// Set while the root query is awaited so the panel shows the spinner instead of the list.
    /// </summary>
    private bool _loading;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
        {
            title.AddMarkupContent(2, "الفئات");
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\r\n\r\n");

        builder.OpenComponent<AuthorizeView>(4);
        // The whole page body depends on the ViewCategory policy. Users who lack it get only the
        // warning alert built under NotAuthorized.
        builder.AddComponentParameter(5, "Policy", "ViewCategory");
        builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(perm => content =>
        {
            content.OpenComponent<PageHeader>(7);
            content.AddComponentParameter(8, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M22 11V3h-7v3H9V3H2v8h7V8h2v10h4v3h7v-8h-7v3h-2V8h2v3z\"/>");
            content.AddComponentParameter(9, "Title", "الفئات");
            content.AddComponentParameter(10, "Description", "شجرة الفئات بثلاثة مستويات — فئة، فرع، فرعي");
            content.AddAttribute(11, "ChildContent", (RenderFragment)(header =>
            {
                // This nested gate adds a second policy for the button alone. A user with
                // ViewCategory but not AddCategory sees the header without any action.
                header.OpenComponent<AuthorizeView>(12);
                header.AddComponentParameter(13, "Policy", "AddCategory");
                header.AddAttribute(14, "ChildContent", (RenderFragment<AuthenticationState>)(add => actions =>
                {
                    actions.OpenComponent<MudButton>(15);
                    actions.AddComponentParameter(16, "Variant", Variant.Filled);
                    actions.AddComponentParameter(17, "Color", Color.Primary);
                    actions.AddComponentParameter(18, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
                    // The callback is created with this page as receiver, so the page re-renders
                    // once AddRootAsync finishes.
                    actions.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddRootAsync));
                    actions.AddAttribute(20, "ChildContent", (RenderFragment)(label =>
                    {
                        label.AddMarkupContent(21, "إضافة فئة رئيسية");
                    }));
                    actions.CloseComponent();
                }));
                header.CloseComponent();
            }));
            content.CloseComponent();
            content.AddMarkupContent(22, "\r\n\r\n        ");

            content.OpenComponent<MudPaper>(23);
            content.AddComponentParameter(24, "Elevation", 2);
            content.AddComponentParameter(25, "Class", "pa-4");
            content.AddAttribute(26, "ChildContent", (RenderFragment)(paper =>
            {
                // Checked before the empty and list cases, so a reload shows the spinner rather
                // than the old list. The return skips the rest of the panel.
                if (_loading)
                {
                    paper.OpenElement(27, "div");
                    paper.AddAttribute(28, "class", "d-flex justify-center pa-6");
                    paper.OpenComponent<MudProgressCircular>(29);
                    paper.AddComponentParameter(30, "Indeterminate", true);
                    paper.AddComponentParameter(31, "Color", Color.Primary);
                    paper.CloseComponent();
                    paper.CloseElement();
                    return;
                }

                // The list is also empty after a failed first load, because _roots keeps its
                // initial empty value. In that case the empty message appears next to the error
                // snackbar.
                if (_roots.Count == 0)
                {
                    paper.OpenComponent<MudText>(32);
                    paper.AddComponentParameter(33, "Align", Align.Center);
                    paper.AddComponentParameter(34, "Class", "pa-6");
                    paper.AddComponentParameter(35, "Color", Color.Secondary);
                    paper.AddAttribute(36, "ChildContent", (RenderFragment)(empty =>
                    {
                        empty.AddMarkupContent(37, "لا توجد فئات — أضف فئة رئيسية للبدء");
                    }));
                    paper.CloseComponent();
                    return;
                }

                foreach (var node in _roots)
                {
                    // Every root reuses sequences 38–40 and is keyed by its id, so nodes keep
                    // their own component instances when a root is removed.
                    paper.OpenComponent<CategoryTreeNode>(38);
                    paper.SetKey(node.Id);
                    paper.AddComponentParameter(39, "Node", node);
                    // The page only drops the reported id from its own list. It makes no API call
                    // for the deletion.
                    paper.AddComponentParameter(40, "OnDeleted", EventCallback.Factory.Create<Guid>(this, OnRootDeleted));
                    paper.CloseComponent();
                }
            }));
            content.CloseComponent();
        }));
        builder.AddAttribute(41, "NotAuthorized", (RenderFragment<AuthenticationState>)(perm => denied =>
        {
            denied.OpenComponent<MudAlert>(42);
            denied.AddComponentParameter(43, "Severity", Severity.Warning);
            denied.AddAttribute(44, "ChildContent", (RenderFragment)(message =>
            {
                message.AddMarkupContent(45, "ليست لديك صلاحية عرض الفئات.");
            }));
            denied.CloseComponent();
        }));
        builder.CloseComponent();
    }

    protected override async Task OnInitializedAsync()
    {
        await LoadRootsAsync();
    }

    private async Task LoadRootsAsync()
    {
        // Set before the first await, so the render that happens while waiting already shows the
        // spinner.
        _loading = true;
        var result = await Api.GetChildrenAsync(null);
        _loading = false;

        // A failure leaves _roots unchanged, so a failed reload after an add still shows the
        // previous roots. For example, a pair with key K and value "Tools" becomes a node with Id
        // K, Name "Tools", no parent and Level 1.
        if (result.IsSuccess && result.Value is not null)
            _roots = result.Value
                .Select(o => new CategoryNode { Id = o.Key, Name = o.Value, ParentId = null, Level = 1 })
                .ToList();
        else
            Snackbar.Add(result.Error ?? "تعذّر تحميل الفئات", Severity.Error);
    }

    private async Task AddRootAsync()
    {
        // A null InitialName opens the dialog with no preset name, unlike a rename.
        var parameters = new DialogParameters<CategoryNameDialog>
        {
            { x => x.Title, "إضافة فئة رئيسية" },
            { x => x.InitialName, null }
        };

        var dialog = await DialogService.ShowAsync<CategoryNameDialog>("إضافة فئة رئيسية", parameters, DialogPresets.Tiny);
        var result = await dialog.Result;
        // A closed, canceled or non-string result ends the method without calling the API.
        if (result is null || result.Canceled || result.Data is not string name)
            return;

        // The create result's value is never read. On success the list is rebuilt by reloading
        // from the API instead of inserting the new node locally.
        var create = await Api.CreateAsync(name, parentId: null, level: 1);
        if (create.IsSuccess)
        {
            Snackbar.Add("تمت الإضافة بنجاح", Severity.Success);
            await LoadRootsAsync();
        }
        else
        {
            Snackbar.Add(create.Error ?? "تعذّر الإضافة", Severity.Error);
        }
    }

    private Task OnRootDeleted(Guid id)
    {
        // Removes every root whose id matches. An unknown id leaves the list as it was, but the
        // page still re-renders.
        _roots.RemoveAll(r => r.Id == id);
        StateHasChanged();
        return Task.CompletedTask;
    }
}

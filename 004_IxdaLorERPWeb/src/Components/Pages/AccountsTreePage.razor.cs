/*
 * Shows the chart of accounts as an indented tree, with the render tree built by hand. On
 * initialization it loads a flat account list from the injected API. Each account is linked to its
 * children through ParentId, and parentless accounts become the sorted roots. Content sits behind
 * an AuthorizeView using the "ViewAccount" policy. Authorized users get a header and a panel
 * showing a spinner, an empty-state message or the recursively rendered nodes. Other users get a
 * warning.
 */
using System.Collections.Immutable;
using System.Security.Claims;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/accounts-tree")]
public class AccountsTreePage : ComponentBase
{
    /// <summary>
    /// True only while ListAsync is awaited, so the render Blazor performs at that first await
    /// shows the spinner.
    /// </summary>
    private bool _loading;
    /// <summary>
    /// Starts empty, so after a failed load the panel falls through to the "no accounts" text.
    /// </summary>
    private List<AccountTreeNode> _roots = new();

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder __builder)
    {
        __builder.OpenComponent<PageTitle>(0);
        __builder.AddComponentParameter(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, "شجرة الحسابات")));
        __builder.CloseComponent();

        __builder.OpenComponent<AuthorizeView>(3);
        __builder.AddComponentParameter(4, "Policy", "ViewAccount");
        // Both fragments ignore the authentication state passed in and just emit fixed content.
        __builder.AddComponentParameter(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        __builder.AddComponentParameter(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => RenderNotAuthorized));
        __builder.CloseComponent();

        // The style block is emitted outside AuthorizeView, so the row classes are defined
        // whichever branch renders.
        __builder.AddMarkupContent(7,
            "<style>\r\n" +
            "    .acc-row { display:flex; align-items:center; gap:8px; padding:4px 0; border-bottom:1px solid var(--mud-palette-divider); }\r\n" +
            "    .acc-num { font-weight:700; min-width:60px; color:var(--mud-palette-primary); }\r\n" +
            "    .acc-name { font-weight:500; }\r\n" +
            "</style>");
    }

    private void RenderAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageHeader>(0);
        builder.AddComponentParameter(1, "Icon", Icons.Material.Filled.AccountTree);
        builder.AddComponentParameter(2, "Title", "شجرة الحسابات");
        builder.AddComponentParameter(3, "Description", "دليل الحسابات المحاسبي");
        builder.CloseComponent();

        builder.OpenComponent<MudPaper>(4);
        builder.AddComponentParameter(5, "Elevation", 2);
        builder.AddComponentParameter(6, "Class", "pa-4");
        builder.AddComponentParameter(7, "ChildContent", (RenderFragment)RenderAccounts);
        builder.CloseComponent();
    }

    private void RenderAccounts(RenderTreeBuilder builder)
    {
        // Loading is checked before emptiness, because _roots is still empty while the request is
        // in flight.
        if (_loading)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex justify-center pa-6");
            builder.OpenComponent<MudProgressCircular>(2);
            builder.AddComponentParameter(3, "Indeterminate", true);
            builder.AddComponentParameter(4, "Color", Color.Primary);
            builder.CloseComponent();
            builder.CloseElement();
        }
        else if (_roots.Count == 0)
        {
            builder.OpenComponent<MudText>(5);
            builder.AddComponentParameter(6, "Align", Align.Center);
            builder.AddComponentParameter(7, "Class", "pa-6");
            builder.AddComponentParameter(8, "Color", Color.Secondary);
            builder.AddComponentParameter(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, "لا توجد حسابات")));
            builder.CloseComponent();
        }
        else
        {
            // Each root renders its entire subtree through RenderNode's recursion.
            foreach (var r in _roots) { builder.AddContent(11, RenderNode(r)); }
        }
    }

    private void RenderNotAuthorized(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudAlert>(0);
        builder.AddComponentParameter(1, "Severity", Severity.Warning);
        builder.AddComponentParameter(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية عرض الحسابات.")));
        builder.CloseComponent();
    }

    /// <summary>
    /// The outer div wraps this node's row and all descendant nodes, so DOM nesting mirrors the
    /// account hierarchy.
    /// </summary>
    private RenderFragment RenderNode(AccountTreeNode n) => __builder2 =>
    {
        __builder2.OpenElement(0, "div");
        __builder2.OpenElement(1, "div");
        __builder2.AddAttribute(2, "class", "acc-row");
        // Indentation grows 26px per level below the top. For example, Level 1 gives 0px and Level
        // 3 gives 52px. The logical inline-start side follows the text direction.
        __builder2.AddAttribute(3, "style", $"padding-inline-start:{(n.Level - 1) * 26}px;");
        __builder2.OpenComponent<MudIcon>(4);
        __builder2.AddComponentParameter(5, "Icon", LevelIcon(n.Level));
        __builder2.AddComponentParameter(6, "Size", Size.Small);
        // Only top-level accounts are highlighted in the primary color.
        __builder2.AddComponentParameter(7, "Color", n.Level == 1 ? Color.Primary : Color.Default);
        __builder2.AddComponentParameter(8, "Class", "me-2");
        __builder2.CloseComponent();
        __builder2.OpenElement(9, "span");
        __builder2.AddAttribute(10, "class", "acc-num");
        __builder2.AddContent(11, n.Number);
        __builder2.CloseElement();
        __builder2.OpenElement(12, "span");
        __builder2.AddAttribute(13, "class", "acc-name");
        __builder2.AddContent(14, n.Name);
        __builder2.CloseElement();
        __builder2.CloseElement();
        foreach (var c in n.Children) { __builder2.AddContent(15, RenderNode(c)); }
        __builder2.CloseElement();
    };

    /// <summary>
    /// Levels 1 and 2 get folder icons; any other level, including 0 or negatives, gets the
    /// document icon.
    /// </summary>
    private string LevelIcon(int level) => level switch
    {
        1 => MudBlazor.Icons.Material.Filled.Folder,
        2 => MudBlazor.Icons.Material.Filled.FolderOpen,
        _ => MudBlazor.Icons.Material.Filled.Description,
    };

    protected override async Task OnInitializedAsync()
    {
        _loading = true;
        var res = await Api.ListAsync();
        _loading = false;
        // The API's error text is used when present, otherwise a generic message. Returning here
        // leaves _roots empty.
        if (!res.IsSuccess || res.Value is null) { Snackbar.Add(res.Error ?? "تعذّر التحميل", Severity.Error); return; }

        var all = res.Value;
        // Groups only accounts that have a parent, keyed by that parent's Id. A lookup returns an
        // empty sequence for a missing key.
        var lookup = all.Where(a => a.ParentId.HasValue).ToLookup(a => a.ParentId!.Value);
        // Every account's Children is replaced, so leaves end up with an empty list. For example,
        // an account whose children are numbered 12 and 11 gets them ordered 11, 12.
        foreach (var n in all) n.Children = lookup[n.Id].OrderBy(c => c.Number).ToList();
        // An account whose ParentId matches no loaded Id is neither a root nor anyone's child, so
        // it is not rendered.
        _roots = all.Where(a => !a.ParentId.HasValue).OrderBy(a => a.Number).ToList();
    }

    /// <summary>
    /// Both services are assigned by Blazor's injection before OnInitializedAsync runs.
    /// </summary>
    [Inject] private ISnackbar Snackbar { get; set; } = default!;
    [Inject] private IAccountsTreeApi Api { get; set; } = default!;
}

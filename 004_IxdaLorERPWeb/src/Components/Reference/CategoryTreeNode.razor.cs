/*
 * Drives one node of a category tree made of CategoryNode objects. Expanding a node fetches its
 * children from ICategoryApi once. Add, edit and delete each ask the user first, then call the
 * API, and every outcome is shown in the snackbar. A child reports a successful delete through
 * OnDeleted, and its parent then drops it from its own Children list.
 */
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Categories;

namespace IxdaLor.ERP.Web.Components.Reference;

/// <summary>
/// One node of the recursive category tree (self-referencing component): expand/collapse
/// with lazy child load, plus add-child (only for nodes that can have children), edit and
/// delete per permission. Add reloads children; edit patches the in-memory node; delete
/// notifies the parent, which removes the node.
/// </summary>
public partial class CategoryTreeNode : ComponentBase
{
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IDialogService DialogService { get; set; } = null!;
    [Inject] private ICategoryApi Api { get; set; } = null!;

    [Parameter, EditorRequired] public CategoryNode Node { get; set; } = null!;
    [Parameter] public EventCallback<Guid> OnDeleted { get; set; }

    /// <summary>
    /// Set only while the child list is being fetched.
    /// </summary>
    private bool _loading;

    /// <summary>
    /// The icon follows depth: levels 1 and 2 get folder icons, and any other level, such as 0 or
    /// 3, gets a label.
    /// </summary>
    private string LevelIcon => Node.Level switch
    {
        1 => Icons.Material.Filled.Folder,
        2 => Icons.Material.Filled.FolderOpen,
        _ => Icons.Material.Filled.Label
    };

    private async Task ToggleAsync()
    {
        Node.Expanded = !Node.Expanded;
        // Children are fetched only on the first expand. A failed load leaves Loaded false, so the
        // next expand tries again. Collapsing keeps the loaded list.
        if (Node.Expanded && !Node.Loaded) await LoadChildrenAsync();
    }

    private async Task LoadChildrenAsync()
    {
        _loading = true;
        var r = await Api.GetChildrenAsync(Node.Id);
        _loading = false;
        if (r.IsSuccess && r.Value is not null)
        {
            // Each key/value pair becomes a child one level deeper with this node as its parent.
            // For example, children of a level-2 node get Level 3. The new list replaces the old
            // one, so the previous children lose their expanded state.
            Node.Children = r.Value.Select(o => new CategoryNode
            {
                Id = o.Key,
                Name = o.Value,
                ParentId = Node.Id,
                Level = Node.Level + 1
            }).ToList();
            Node.Loaded = true;
        }
        else
        {
            Snackbar.Add(r.Error ?? "تعذّر تحميل الفروع", Severity.Error);
        }
    }

    private async Task AddChildAsync()
    {
        var name = await PromptNameAsync("إضافة فرع تحت \"" + Node.Name + "\"", null);
        // A null name means the dialog was cancelled, so nothing is sent.
        if (name is null) return;
        var r = await Api.CreateAsync(name, Node.Id, Node.Level + 1);
        if (r.IsSuccess)
        {
            Snackbar.Add("تمت الإضافة بنجاح", Severity.Success);
            // Reload so the new child carries its server-assigned id.
            Node.Expanded = true;
            await LoadChildrenAsync();
        }
        else
        {
            Snackbar.Add(r.Error ?? "تعذّر الإضافة", Severity.Error);
        }
    }

    private async Task EditAsync()
    {
        var name = await PromptNameAsync("تعديل الاسم", Node.Name);
        if (name is null) return;
        // Parent and level are sent unchanged. The in-memory name is changed only after the server
        // accepts the update.
        var r = await Api.UpdateAsync(Node.Id, name, Node.ParentId, Node.Level);
        if (r.IsSuccess)
        {
            Node.Name = name;
            Snackbar.Add("تم التعديل بنجاح", Severity.Success);
        }
        else
        {
            Snackbar.Add(r.Error ?? "تعذّر التعديل", Severity.Error);
        }
    }

    private async Task DeleteAsync()
    {
        var confirm = await DialogService.ShowMessageBoxAsync(new MessageBoxOptions
        {
            Title = "تأكيد الحذف",
            Message = "هل تريد حذف \"" + Node.Name + "\"؟ (يجب ألا يحتوي على فروع)",
            YesText = "حذف",
            CancelText = "إلغاء"
        });
        // The message box returns a nullable bool. Dismissing it gives null, which is handled like
        // No.
        if (confirm != true) return;
        var r = await Api.DeleteAsync(Node.Id);
        if (r.IsSuccess)
        {
            Snackbar.Add("تم الحذف بنجاح", Severity.Success);
            // The node does not remove itself. The parent receives this id in OnChildDeleted and
            // removes it.
            await OnDeleted.InvokeAsync(Node.Id);
        }
        else
        {
            Snackbar.Add(r.Error ?? "تعذّر الحذف", Severity.Error);
        }
    }

    private async Task OnChildDeleted(Guid childId)
    {
        Node.Children.RemoveAll(c => c.Id == childId);
        // Forces a re-render so the removed child disappears from this node's list.
        StateHasChanged();
    }

    /// <summary>Single-name dialog (tiny preset). Returns null on cancel.</summary>
    private async Task<string?> PromptNameAsync(string title, string? initial)
    {
        // For a new child, initial is null, so the dialog opens with an empty name.
        var parameters = new DialogParameters<CategoryNameDialog>
        {
            { x => x.Title, title },
            { x => x.InitialName, initial }
        };
        var dialog = await DialogService.ShowAsync<CategoryNameDialog>(title, parameters, DialogPresets.Tiny);
        var result = await dialog.Result;
        // Null is returned for a missing or cancelled result, and also for data that is not a
        // string.
        return result is not null && !result.Canceled ? result.Data as string : null;
    }
}

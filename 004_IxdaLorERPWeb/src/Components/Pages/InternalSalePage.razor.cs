/*
 * Provides a data-entry form for selling items to another branch, guarded by the
 * AddInternalBranchSale policy. OnInitializedAsync loads warehouses, branches and currencies one
 * after another, then picks a source warehouse and a currency. Until that finishes, a progress bar
 * replaces the form. Form fields write straight into _model, and ItemLines edits _lines. SaveAsync
 * checks these, copies the date and lines into the model and posts it. After a successful post it
 * starts a fresh model that keeps the source warehouse and currency.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Contracts.Reference;
using IxdaLor.ERP.Web.Infrastructure;
using IxdaLor.ERP.Web.Services.Admin;
using IxdaLor.ERP.Web.Services.Operations;
using IxdaLor.ERP.Web.Services.Reference;

namespace IxdaLor.ERP.Web.Components.Pages;

/// <summary>
/// بيع داخلي لفرع آخر: أصناف من مخزن هذا الفرع إلى مخزن الفرع المستلم، بفاتورة بيع هنا وفاتورة
/// شراء هناك. لا قائمة لها، فهي صفحة إدخال فقط.
/// </summary>
[Route("/internal-sale")]
public class InternalSalePage : ComponentBase
{
    private const string Title = "بيع داخلي لفرع";

    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    [Inject] private IInternalSaleApi Api { get; set; } = null!;
    [Inject] private IWarehouseApi WarehouseApi { get; set; } = null!;
    [Inject] private IDepartmentApi DepartmentApi { get; set; } = null!;
    [Inject] private ICurrencyApi CurrencyApi { get; set; } = null!;

    /// <summary>
    /// The Api lists the warehouses of the signed-in branch; a target branch's own are offered when
    /// listed, and with none chosen the Api takes that branch's first warehouse.
    /// </summary>
    private List<WarehouseRow> _warehouses = [];
    /// <summary>
    /// Each option's Key is the branch id stored as TargetDepartmentId, and its Value is the name
    /// shown.
    /// </summary>
    private List<KeyValueOption> _branches = [];
    private List<CurrencyRow> _currencies = [];
    private InternalSaleForm _model = new();
    /// <summary>
    /// The same list is passed to ItemLines and is only re-rendered on LinesChanged, so Total and
    /// SaveAsync read whatever ItemLines has put in it.
    /// </summary>
    private readonly List<ItemLines.Line> _lines = [];
    /// <summary>
    /// Nullable because the date field can be cleared; SaveAsync falls back to the current time in
    /// that case.
    /// </summary>
    private DateTime? _date = DateTime.Now;
    /// <summary>
    /// Starts true so the first render shows the progress bar instead of a form with empty lists.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// While true, the save button is disabled and shows the saving label.
    /// </summary>
    private bool _saving;

    /// <summary>
    /// Recomputed on every render from each line's own Total, so it follows line edits without any
    /// stored sum.
    /// </summary>
    private decimal Total => _lines.Sum(l => l.Total);

    protected override async Task OnInitializedAsync()
    {
        var w = await WarehouseApi.ListAsync();
        var d = await DepartmentApi.ListAsync();
        var c = await CurrencyApi.ListAsync();
        // All three lists must load. If any call fails, none are assigned and no defaults are
        // chosen.
        if (w.IsSuccess && d.IsSuccess && c.IsSuccess)
        {
            _warehouses = w.Value ?? [];
            _branches = d.Value ?? [];
            _currencies = c.Value?.Currencies ?? [];
            // The warehouse marked as default wins; otherwise the first listed is used, and
            // Guid.Empty only when there are none. Guid.Empty then blocks the save.
            _model.SourceInventoryId = (_warehouses.FirstOrDefault(x => x.IsDefault) ?? _warehouses.FirstOrDefault())?.Id ?? Guid.Empty;
            // The first currency is preselected. With no currencies it stays Guid.Empty, and
            // SaveAsync refuses to post.
            _model.CurrencyId = _currencies.FirstOrDefault()?.Id ?? Guid.Empty;
        }
        else Snackbar.Add(w.Error ?? d.Error ?? c.Error ?? "تعذّر تحميل البيانات", Severity.Error);
        // Cleared in both cases, so the form appears even after a failed load.
        _loading = false;
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(b => b.AddContent(2, Title)));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddComponentParameter(4, "Policy", "AddInternalBranchSale");
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => RenderAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(0);
            b.AddComponentParameter(1, "Severity", Severity.Warning);
            b.AddAttribute(2, "ChildContent", (RenderFragment)(t => t.AddContent(3, "ليست لديك صلاحية البيع الداخلي للفروع.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();
    }

    private void RenderAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddComponentParameter(1, "Icon", Icons.Material.Filled.LocalShipping);
        b.AddComponentParameter(2, "Title", Title);
        b.AddComponentParameter(3, "Description", "نقل أصناف من مخزن هذا الفرع إلى فرع آخر ببيعها له");
        b.CloseComponent();

        // Returning here leaves out the form and its save button until the lists have arrived.
        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(4);
            b.AddComponentParameter(5, "Indeterminate", true);
            b.CloseComponent();
            return;
        }

        b.OpenComponent<MudPaper>(6);
        b.AddComponentParameter(7, "Elevation", 2);
        b.AddComponentParameter(8, "Class", "pa-4");
        b.AddAttribute(9, "ChildContent", (RenderFragment)RenderForm);
        b.CloseComponent();
    }

    private void RenderForm(RenderTreeBuilder b)
    {
        b.OpenComponent<MudGrid>(0);
        b.AddComponentParameter(1, "Spacing", 3);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(g =>
        {
            g.AddContent(0, Fields.Cell(6, 2, "التاريخ", true, Fields.Date(this, _date, v => _date = v)));
            g.AddContent(1, Fields.Cell(6, 3, "المخزن المصدر", true, Fields.Select(this, _model.SourceInventoryId, v => _model.SourceInventoryId = v,
                _warehouses.Select(x => (x.Id, x.Name)))));
            // OnBranchChanged is used instead of a plain setter so that changing branch also
            // clears the target warehouse.
            g.AddContent(2, Fields.Cell(6, 3, "الفرع المستلم", true, Fields.Select(this, _model.TargetDepartmentId, OnBranchChanged,
                _branches.Select(x => (x.Key, x.Value)))));
            // The Guid? projection lets this select hold null, the state OnBranchChanged resets it
            // to and the one SaveAsync allows.
            g.AddContent(3, Fields.Cell(6, 2, "مخزن الفرع المستلم", false, Fields.Select(this, _model.TargetInventoryId, v => _model.TargetInventoryId = v,
                _warehouses.Where(x => x.DepartmentId == _model.TargetDepartmentId).Select(x => ((Guid?)x.Id, x.Name)))));
            g.AddContent(4, Fields.Cell(6, 2, "العملة", true, Fields.Select(this, _model.CurrencyId, v => _model.CurrencyId = v,
                _currencies.Select(x => (x.Id, x.Name)))));
            g.AddContent(5, Fields.Cell(12, 12, "ملاحظات", false, Fields.Text(this, _model.Note, v => _model.Note = v)));
        }));
        b.CloseComponent();

        b.OpenElement(3, "div");
        b.AddAttribute(4, "class", "mt-4");
        b.OpenComponent<ItemLines>(5);
        b.AddComponentParameter(6, "Lines", _lines);
        // ItemLines reports changes here only to trigger a re-render, which refreshes the total
        // below.
        b.AddComponentParameter(7, "LinesChanged", EventCallback.Factory.Create(this, StateHasChanged));
        b.CloseComponent();
        b.CloseElement();

        b.OpenElement(8, "div");
        b.AddAttribute(9, "class", "d-flex align-center mt-4");
        b.OpenComponent<MudText>(10);
        b.AddComponentParameter(11, "Typo", Typo.h6);
        b.AddAttribute(12, "ChildContent", (RenderFragment)(t => t.AddContent(13, $"الإجمالي: {Fmt.Money(Total)}")));
        b.CloseComponent();
        b.OpenComponent<MudSpacer>(14);
        b.CloseComponent();
        b.OpenComponent<MudButton>(15);
        b.AddComponentParameter(16, "Variant", Variant.Filled);
        b.AddComponentParameter(17, "Color", Color.Primary);
        // Bound to _saving, so a second click during a pending save has no effect.
        b.AddComponentParameter(18, "Disabled", _saving);
        b.AddComponentParameter(19, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
        b.AddAttribute(20, "ChildContent", (RenderFragment)(t => t.AddContent(21, _saving ? "جارٍ الحفظ..." : "تنفيذ البيع")));
        b.CloseComponent();
        b.CloseElement();
    }

    private void OnBranchChanged(Guid branch)
    {
        _model.TargetDepartmentId = branch;
        // Clearing the target warehouse keeps a warehouse from the previously chosen branch from
        // being sent with the new branch.
        _model.TargetInventoryId = null;
    }

    private async Task SaveAsync()
    {
        // Lines are checked before the selections, so an empty sale reports only the missing
        // items.
        if (_lines.Count == 0)
        {
            Snackbar.Add("أضف صنفاً واحداً على الأقل", Severity.Warning);
            return;
        }
        // The target warehouse is not checked; leaving it empty is allowed.
        if (_model.SourceInventoryId == Guid.Empty || _model.TargetDepartmentId == Guid.Empty || _model.CurrencyId == Guid.Empty)
        {
            Snackbar.Add("اختر المخزن المصدر والفرع المستلم والعملة", Severity.Warning);
            return;
        }
        // A cleared date field is replaced by the current time at the moment of saving.
        _model.Date = _date ?? DateTime.Now;
        // A line is sent as the item's unit row (its own id), not the measure unit.
        _model.Items = _lines.Select(l => new InternalSaleLineForm { ItemMeasureUnitId = l.Unit.Id, Quantity = l.Quantity, UnitPrice = l.Price }).ToList();

        // Set before the await so the render during the call shows the button disabled.
        _saving = true;
        var r = await Api.CreateAsync(_model);
        _saving = false;
        if (r.IsSuccess)
        {
            Snackbar.Add("تم البيع الداخلي للفرع", Severity.Success);
            _lines.Clear();
            // Target branch, target warehouse, note and lines are reset, while the source
            // warehouse, currency and _date carry over to the next sale.
            _model = new() { SourceInventoryId = _model.SourceInventoryId, CurrencyId = _model.CurrencyId };
        }
        else Snackbar.Add(r.Error ?? "تعذّر تنفيذ البيع", Severity.Error);
    }
}

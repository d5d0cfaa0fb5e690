/*
 * Blazor page that lets an authorized user record one manufacturing process. The process has
 * header fields and two line lists: raw materials deducted from stock and final products added to
 * it. OnInitializedAsync preloads the suggested number and the warehouse list, and BuildRenderTree
 * shows the form only when the "AddManufacturing" policy passes. Each list is a Section with a
 * draft entry row. InsertEntry copies that row into the section's Lines, and EditLine and
 * RemoveLine keep EditIndex in step with those Lines. SaveAsync drops incomplete lines, tags raw
 * lines with detail type 1 and finals with 2, sends one create request, and on success returns to
 * "/manufacturing".
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Items;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages;

[Route("/manufacturing/new")]
public class ManufacturingCreatePage : ComponentBase
{
    [Inject] private NavigationManager Nav { get; set; } = null!;
    [Inject] private ISnackbar Snackbar { get; set; } = null!;
    /// <summary>
    /// ItemApi serves item search and per-item unit lookups for the line editors, while Api handles
    /// the page preload and the final create call.
    /// </summary>
    [Inject] private IItemApi ItemApi { get; set; } = null!;
    [Inject] private IManufacturingApi Api { get; set; } = null!;

    /// <summary>
    /// Starts true and is cleared at the end of OnInitializedAsync whether or not the preload
    /// succeeded. While true, BuildAuthorized renders only the page header and a progress bar.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Starts as an empty instance so the warehouse select can enumerate Inventories even when the
    /// preload fails.
    /// </summary>
    private ManufacturingPreload _preload = new();
    /// <summary>
    /// Header edits write into this model through ValueChanged callbacks. SaveAsync fills in the
    /// warehouse, date and detail lines just before sending it.
    /// </summary>
    private ManufacturingForm _model = new();
    /// <summary>
    /// Kept apart from the model because the date picker binds a nullable DateTime. A cleared
    /// picker (null) becomes the current time at save.
    /// </summary>
    private DateTime? _date = DateTime.Now;
    private MudForm _form = null!;
    /// <summary>
    /// True only while CreateAsync is awaited. It disables the save button and swaps its label.
    /// </summary>
    private bool _saving;
    /// <summary>
    /// Null means no warehouse is chosen, and SaveAsync refuses to send in that state. It is preset
    /// only when the preload returns exactly one warehouse.
    /// </summary>
    private Guid? _inventoryId;

    /// <summary>
    /// Serves both as a section's editable entry row and as a committed table line. Units carries
    /// the item's measure units so a line loaded back for editing still offers its unit choices.
    /// </summary>
    private sealed class LineVm
    {
        public ItemRow? Item { get; set; }
        public Guid? MeasureUnitId { get; set; }
        public string? MeasureUnitName { get; set; }
        /// <summary>
        /// Get-only list; lines and entries copy units into their own list with AddRange instead of
        /// sharing one instance.
        /// </summary>
        public List<ItemMeasureUnitDetail> Units { get; } = new();
        /// <summary>
        /// Defaults to 1 so a fresh entry passes the greater-than-zero check as soon as an item and
        /// unit are chosen.
        /// </summary>
        public decimal Quantity { get; set; } = 1m;
    }

    // section state — raw materials / finals behave identically
    private sealed class Section
    {
        /// <summary>
        /// Lines holds committed rows and Entry is the draft being edited. EditIndex is -1 in
        /// insert mode; otherwise it is the position in Lines that InsertEntry will overwrite.
        /// </summary>
        public List<LineVm> Lines { get; } = new();
        public LineVm Entry { get; set; } = new();
        public int EditIndex { get; set; } = -1;
    }

    /// <summary>
    /// Two separate instances so raw and final lines never mix. Every editor method takes the
    /// Section to act on.
    /// </summary>
    private readonly Section _raw = new();
    private readonly Section _fin = new();

    /// <summary>
    /// Raw string literal emitted after the AuthorizeView. It defines the card title style, the
    /// lines table, and the highlight class for the row being edited.
    /// </summary>
    private const string Styles = """
<style>
    .section-title { display: flex; align-items: center; font-weight: 700; color: var(--mud-palette-primary); }

    .erp-lines-table { width: 100%; border-collapse: collapse; }

    .erp-lines-table th {
        text-align: start;
        font-size: 0.8rem;
        font-weight: 600;
        color: var(--mud-palette-text-secondary);
        padding: 4px 8px;
        border-bottom: 1px solid var(--mud-palette-lines-default);
    }

    .erp-lines-table td { padding: 8px; vertical-align: middle; border-bottom: 1px solid var(--mud-palette-divider); }

    .erp-lines-table tbody tr:hover { background: var(--mud-palette-action-default-hover); }

    .erp-lines-table tbody tr.line-editing { background: rgba(115,103,240,.10); }
</style>
""";

    /// <summary>
    /// Runs once per page instance. On success it copies the server's number into the read-only
    /// number field. On failure it shows the server message or a fallback and keeps the empty
    /// preload, so the warehouse list is empty and SaveAsync stops at its warehouse check.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        var result = await Api.PreloadAsync();
        if (result.IsSuccess && result.Value != null)
        {
            _preload = result.Value;
            _model.Number = _preload.LastProcessNumber;
            // With two or more warehouses nothing is preselected and the user must pick one.
            if (_preload.Inventories.Count == 1)
                _inventoryId = _preload.Inventories[0].Key;
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر تحميل بيانات الشاشة", Severity.Error);
        }
        _loading = false;
    }

    // ── page markup ─────────────────────────────────────────────────────

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // The browser title is set for every user; only the content below depends on
        // authorization.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(t => t.AddContent(2, "عملية تصنيع جديدة")));
        builder.CloseComponent();

        builder.OpenComponent<AuthorizeView>(3);
        builder.AddAttribute(4, "Policy", "AddManufacturing");
        // The authentication state is ignored. The method group BuildAuthorized is returned as the
        // fragment to render.
        builder.AddAttribute(5, "Authorized", (RenderFragment<AuthenticationState>)(_ => BuildAuthorized));
        builder.AddAttribute(6, "NotAuthorized", (RenderFragment<AuthenticationState>)(_ => b =>
        {
            b.OpenComponent<MudAlert>(7);
            b.AddAttribute(8, "Severity", Severity.Warning);
            b.AddAttribute(9, "ChildContent", (RenderFragment)(c => c.AddContent(10, "ليست لديك صلاحية إضافة عمليات التصنيع.")));
            b.CloseComponent();
        }));
        builder.CloseComponent();

        // Added outside the AuthorizeView so the style block is present for both authorized and
        // unauthorized users.
        builder.AddMarkupContent(11, Styles);
    }

    /// <summary>
    /// Renders the header with a back button. It returns early while loading; otherwise it renders
    /// the form with the header card, both line sections, and the cancel and save buttons.
    /// </summary>
    private void BuildAuthorized(RenderTreeBuilder b)
    {
        b.OpenComponent<PageHeader>(0);
        b.AddAttribute(1, "Icon", Icons.Material.Filled.Factory);
        b.AddAttribute(2, "Title", "عملية تصنيع جديدة");
        b.AddAttribute(3, "Description", "خصم مواد خام (FIFO) وإنتاج منتجات نهائية بتكلفة محسوبة");
        b.AddAttribute(4, "ChildContent", (RenderFragment)(h =>
        {
            h.OpenComponent<MudButton>(5);
            h.AddAttribute(6, "Variant", Variant.Text);
            h.AddAttribute(7, "StartIcon", Icons.Material.Filled.ArrowForward);
            h.AddAttribute(8, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/manufacturing")));
            h.AddAttribute(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, "عودة للقائمة")));
            h.CloseComponent();
        }));
        b.CloseComponent();

        if (_loading)
        {
            b.OpenComponent<MudProgressLinear>(11);
            b.AddAttribute(12, "Indeterminate", true);
            b.AddAttribute(13, "Color", Color.Primary);
            b.CloseComponent();
            return;
        }

        b.OpenComponent<MudForm>(14);
        b.AddAttribute(15, "ChildContent", (RenderFragment)(f =>
        {
            // HeaderFields is passed as a method group. LineSection is called with each Section so
            // both cards share one editor layout.
            f.AddContent(16, Card(Icons.Material.Filled.Description, "بيانات العملية", HeaderFields));
            f.AddContent(17, Card(Icons.Material.Filled.Inventory2, "المواد الخام (تُخصم من المخزون)", LineSection(_raw, "مادة")));
            f.AddContent(18, Card(Icons.Material.Filled.Widgets, "المنتجات النهائية (تُضاف للمخزون)", LineSection(_fin, "منتج")));

            f.OpenElement(19, "div");
            f.AddAttribute(20, "class", "d-flex justify-end gap-3");

            f.OpenComponent<MudButton>(21);
            f.AddAttribute(22, "Variant", Variant.Text);
            f.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => Nav.NavigateTo("/manufacturing")));
            f.AddAttribute(24, "ChildContent", (RenderFragment)(t => t.AddContent(25, "إلغاء")));
            f.CloseComponent();

            f.OpenComponent<MudButton>(26);
            f.AddAttribute(27, "Variant", Variant.Filled);
            f.AddAttribute(28, "Color", Color.Primary);
            // Event callbacks re-render when the handler first yields, so the disabled state and
            // "saving" label show while CreateAsync is pending.
            f.AddAttribute(29, "Disabled", _saving);
            f.AddAttribute(30, "StartIcon", Icons.Material.Filled.Save);
            f.AddAttribute(31, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            f.AddAttribute(32, "ChildContent", (RenderFragment)(t => t.AddContent(33, _saving ? "جارٍ الحفظ..." : "حفظ العملية")));
            f.CloseComponent();

            f.CloseElement();
        }));
        // Stores the rendered MudForm instance in _form once the component exists.
        b.AddComponentReferenceCapture(34, r => _form = (MudForm)r);
        b.CloseComponent();
    }

    /// <summary>
    /// Builds a five-cell grid. The number field is read-only and has no change callback. Date,
    /// warehouse, status and note each pass the current value and write changes back to page state
    /// through a ValueChanged callback.
    /// </summary>
    private void HeaderFields(RenderTreeBuilder b)
    {
        b.OpenComponent<MudGrid>(0);
        b.AddAttribute(1, "Spacing", 3);
        b.AddAttribute(2, "ChildContent", (RenderFragment)(g =>
        {
            g.AddContent(3, Cell(6, 2, "الرقم المقترح", false, c =>
            {
                c.OpenComponent<MudNumericField<int>>(0);
                c.AddAttribute(1, "Value", _model.Number);
                c.AddAttribute(2, "ReadOnly", true);
                c.AddAttribute(3, "Variant", Variant.Outlined);
                c.AddAttribute(4, "Margin", Margin.Dense);
                c.AddAttribute(5, "HideSpinButtons", true);
                c.CloseComponent();
            }));

            g.AddContent(4, Cell(6, 2, "التاريخ", true, c =>
            {
                c.OpenComponent<MudDatePicker>(0);
                c.AddAttribute(1, "Variant", Variant.Outlined);
                c.AddAttribute(2, "Margin", Margin.Dense);
                c.AddAttribute(3, "Date", _date);
                c.AddAttribute(4, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, v => _date = v));
                c.CloseComponent();
            }));

            g.AddContent(5, Cell(12, 4, "المخزن", true, c =>
            {
                c.OpenComponent<MudSelect<Guid?>>(0);
                c.AddAttribute(1, "Variant", Variant.Outlined);
                c.AddAttribute(2, "Margin", Margin.Dense);
                c.AddAttribute(3, "Dense", true);
                c.AddAttribute(4, "Placeholder", "اختر المخزن");
                c.AddAttribute(5, "Value", _inventoryId);
                c.AddAttribute(6, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => _inventoryId = v));
                c.AddAttribute(7, "ChildContent", (RenderFragment)(o =>
                {
                    // Options come from the preloaded key/value pairs. The Guid key is cast to
                    // Guid? to match the select's value type so null can mean "none chosen".
                    foreach (var w in _preload.Inventories)
                    {
                        o.OpenComponent<MudSelectItem<Guid?>>(8);
                        o.AddAttribute(9, "Value", (Guid?)w.Key);
                        o.AddAttribute(10, "ChildContent", (RenderFragment)(t => t.AddContent(11, w.Value)));
                        o.CloseComponent();
                    }
                }));
                c.CloseComponent();
            }));

            g.AddContent(6, Cell(12, 2, "الحالة", false, c =>
            {
                // Offers three fixed integer values, 1 to 3, written straight into _model.Status.
                // The initial selection is whatever ManufacturingForm starts with.
                c.OpenComponent<MudSelect<int>>(0);
                c.AddAttribute(1, "Variant", Variant.Outlined);
                c.AddAttribute(2, "Margin", Margin.Dense);
                c.AddAttribute(3, "Dense", true);
                c.AddAttribute(4, "Value", _model.Status);
                c.AddAttribute(5, "ValueChanged", EventCallback.Factory.Create<int>(this, v => _model.Status = v));
                c.AddAttribute(6, "ChildContent", (RenderFragment)(o =>
                {
                    o.OpenComponent<MudSelectItem<int>>(7);
                    o.AddAttribute(8, "Value", 1);
                    o.AddAttribute(9, "ChildContent", (RenderFragment)(t => t.AddContent(10, "مسودة")));
                    o.CloseComponent();

                    o.OpenComponent<MudSelectItem<int>>(11);
                    o.AddAttribute(12, "Value", 2);
                    o.AddAttribute(13, "ChildContent", (RenderFragment)(t => t.AddContent(14, "قيد التنفيذ")));
                    o.CloseComponent();

                    o.OpenComponent<MudSelectItem<int>>(15);
                    o.AddAttribute(16, "Value", 3);
                    o.AddAttribute(17, "ChildContent", (RenderFragment)(t => t.AddContent(18, "مكتملة")));
                    o.CloseComponent();
                }));
                c.CloseComponent();
            }));

            g.AddContent(7, Cell(12, 2, "ملاحظات", false, c =>
            {
                c.OpenComponent<MudTextField<string>>(0);
                c.AddAttribute(1, "Variant", Variant.Outlined);
                c.AddAttribute(2, "Margin", Margin.Dense);
                c.AddAttribute(3, "Value", _model.Note);
                c.AddAttribute(4, "ValueChanged", EventCallback.Factory.Create<string>(this, v => _model.Note = v));
                c.CloseComponent();
            }));
        }));
        b.CloseComponent();
    }

    /// <summary>
    /// Static factory returning a fragment that wraps any body in an elevated MudPaper under an
    /// icon-and-title row. Sequence numbers are local to this fragment, so it can be reused for
    /// each card.
    /// </summary>
    private static RenderFragment Card(string icon, string title, RenderFragment body) => b =>
    {
        b.OpenComponent<MudPaper>(0);
        b.AddAttribute(1, "Elevation", 2);
        b.AddAttribute(2, "Class", "pa-4 mb-4");
        b.AddAttribute(3, "ChildContent", (RenderFragment)(p =>
        {
            p.OpenElement(4, "div");
            p.AddAttribute(5, "class", "section-title mb-3");
            p.OpenComponent<MudIcon>(6);
            p.AddAttribute(7, "Icon", icon);
            p.AddAttribute(8, "Size", Size.Small);
            p.AddAttribute(9, "Class", "me-1");
            p.CloseComponent();
            p.OpenElement(10, "span");
            p.AddContent(11, title);
            p.CloseElement();
            p.CloseElement();
            p.AddContent(12, body);
        }));
        b.CloseComponent();
    };

    /// <summary>
    /// xs and sm are MudItem column spans out of twelve. For example, Cell(12, 4, ...) is full
    /// width on extra-small screens and a third of the row from small up. Required is only added
    /// when true, so FormField otherwise keeps its own default.
    /// </summary>
    private static RenderFragment Cell(int xs, int sm, string label, bool required, RenderFragment content) => b =>
    {
        b.OpenComponent<MudItem>(0);
        b.AddAttribute(1, "xs", xs);
        b.AddAttribute(2, "sm", sm);
        b.AddAttribute(3, "ChildContent", (RenderFragment)(i =>
        {
            i.OpenComponent<FormField>(4);
            i.AddAttribute(5, "Label", label);
            if (required)
                i.AddAttribute(6, "Required", true);
            i.AddAttribute(7, "ChildContent", content);
            i.CloseComponent();
        }));
        b.CloseComponent();
    };

    // ── per-section line entry ──────────────────────────────────────────

    private async Task<IEnumerable<ItemRow>> SearchItemsAsync(string term, CancellationToken ct)
    {
        var r = await ItemApi.GetAllAsync(
            new ItemFilter { Search = term, CurrentPage = 1, PageSize = 25 }, ct);
        return r.IsSuccess && r.Value != null ? r.Value.Items : [];
    }

    private async Task OnEntryItemSelectedAsync(Section s, ItemRow? item)
    {
        // The units and unit choice are cleared before fetching, so units from a previously chosen
        // item never remain. A null item means the autocomplete was cleared.
        s.Entry.Item = item;
        s.Entry.Units.Clear();
        s.Entry.MeasureUnitId = null;
        if (item == null) return;

        var d = await ItemApi.GetAsync(item.Id);
        if (d.IsSuccess && d.Value != null)
        {
            s.Entry.Units.AddRange(d.Value.ItemMeasureUnits);
            // Default unit is the first with Quantity 1, else the first listed, else null when the
            // item has none. Example: units [Quantity 12, Quantity 1] pick the second; units [12,
            // 6] pick the first.
            s.Entry.MeasureUnitId =
                (d.Value.ItemMeasureUnits.FirstOrDefault(u => u.Quantity == 1)
                 ?? d.Value.ItemMeasureUnits.FirstOrDefault())?.MeasureUnitId;
        }
        else
        {
            Snackbar.Add(d.Error ?? "تعذّر جلب وحدات الصنف", Severity.Error);
        }
    }

    /// <summary>
    /// Validates in order (item, then unit, then quantity) and stops at the first failure with a
    /// warning. It builds a fresh LineVm instead of storing Entry itself, so later typing in the
    /// editor cannot alter a committed line.
    /// </summary>
    private void InsertEntry(Section s)
    {
        if (s.Entry.Item == null)
        {
            Snackbar.Add("اختر الصنف", Severity.Warning);
            return;
        }
        if (s.Entry.MeasureUnitId == null)
        {
            Snackbar.Add("اختر الوحدة", Severity.Warning);
            return;
        }
        if (s.Entry.Quantity <= 0)
        {
            Snackbar.Add("الكمية يجب أن تكون أكبر من صفر", Severity.Warning);
            return;
        }

        // The unit name is looked up once from the entry's units for table display. It stays null
        // if the selected id is not among them.
        var line = new LineVm
        {
            Item = s.Entry.Item,
            MeasureUnitId = s.Entry.MeasureUnitId,
            MeasureUnitName = s.Entry.Units.FirstOrDefault(u => u.MeasureUnitId == s.Entry.MeasureUnitId)?.MeasureUnitName,
            Quantity = s.Entry.Quantity,
        };
        line.Units.AddRange(s.Entry.Units);

        // An EditIndex outside the current list falls back to appending rather than writing past
        // the end.
        if (s.EditIndex >= 0 && s.EditIndex < s.Lines.Count)
            s.Lines[s.EditIndex] = line;
        else
            s.Lines.Add(line);

        ResetEntry(s);
    }

    /// <summary>
    /// Replaces Entry with a new LineVm, which restores quantity 1 and an empty unit list. Setting
    /// EditIndex to -1 puts the buttons back in insert mode.
    /// </summary>
    private void ResetEntry(Section s)
    {
        s.Entry = new LineVm();
        s.EditIndex = -1;
    }

    private void EditLine(Section s, LineVm line)
    {
        // IndexOf matches by reference here. The entry gets a copy, so changes in the editor stay
        // out of the table until InsertEntry replaces the line. Pressing the reset button abandons
        // the edit and leaves the line unchanged.
        s.EditIndex = s.Lines.IndexOf(line);
        var copy = new LineVm
        {
            Item = line.Item,
            MeasureUnitId = line.MeasureUnitId,
            MeasureUnitName = line.MeasureUnitName,
            Quantity = line.Quantity,
        };
        copy.Units.AddRange(line.Units);
        s.Entry = copy;
    }

    /// <summary>
    /// Keeps EditIndex pointing at the same line after a removal. Example: editing index 3 and
    /// removing index 1 shifts EditIndex to 2. Removing the line being edited resets the entry, and
    /// removing a later line leaves EditIndex unchanged.
    /// </summary>
    private void RemoveLine(Section s, LineVm line)
    {
        var idx = s.Lines.IndexOf(line);
        s.Lines.Remove(line);
        if (idx == s.EditIndex)
            ResetEntry(s);
        else if (idx < s.EditIndex)
            s.EditIndex--;
    }

    // ── shared per-section editor markup ────────────────────────────────

    private RenderFragment LineSection(Section s, string label) => b =>
    {
        b.OpenElement(0, "div");

        b.OpenComponent<MudGrid>(1);
        b.AddAttribute(2, "Spacing", 2);
        b.AddAttribute(3, "Class", "align-center mb-2");
        b.AddAttribute(4, "ChildContent", (RenderFragment)(g =>
        {
            g.AddContent(5, Cell(12, 5, "الصنف (" + label + ") — بالاسم/الرقم/الباركود", false, c =>
            {
                c.OpenComponent<MudAutocomplete<ItemRow>>(0);
                c.AddAttribute(1, "Value", s.Entry.Item);
                // The callback returns the task from OnEntryItemSelectedAsync. The component
                // awaits it and re-renders once the units arrive.
                c.AddAttribute(2, "ValueChanged", EventCallback.Factory.Create<ItemRow>(this, i => OnEntryItemSelectedAsync(s, i)));
                c.AddAttribute(3, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<ItemRow>>>(SearchItemsAsync));
                c.AddAttribute(4, "ToStringFunc", new Func<ItemRow?, string>(i => i?.Name ?? string.Empty));
                c.AddAttribute(5, "MaxItems", (int?)25);
                c.AddAttribute(6, "Dense", true);
                c.AddAttribute(7, "Clearable", true);
                c.AddAttribute(8, "Variant", Variant.Outlined);
                c.AddAttribute(9, "Margin", Margin.Dense);
                c.AddAttribute(10, "Placeholder", "ابحث عن الصنف...");
                c.CloseComponent();
            }));

            g.AddContent(6, Cell(6, 4, "الوحدة", false, c =>
            {
                c.OpenComponent<MudSelect<Guid?>>(0);
                c.AddAttribute(1, "Dense", true);
                c.AddAttribute(2, "Variant", Variant.Outlined);
                c.AddAttribute(3, "Margin", Margin.Dense);
                // Stays disabled until the selected item's units have loaded, or while the item
                // has none.
                c.AddAttribute(4, "Disabled", s.Entry.Units.Count == 0);
                c.AddAttribute(5, "Placeholder", "الوحدة");
                c.AddAttribute(6, "Value", s.Entry.MeasureUnitId);
                c.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, v => s.Entry.MeasureUnitId = v));
                c.AddAttribute(8, "ChildContent", (RenderFragment)(o =>
                {
                    foreach (var u in s.Entry.Units)
                    {
                        o.OpenComponent<MudSelectItem<Guid?>>(9);
                        o.AddAttribute(10, "Value", (Guid?)u.MeasureUnitId);
                        o.AddAttribute(11, "ChildContent", (RenderFragment)(t => t.AddContent(12, u.MeasureUnitName)));
                        o.CloseComponent();
                    }
                }));
                c.CloseComponent();
            }));

            g.AddContent(7, Cell(6, 3, "الكمية", false, c =>
            {
                c.OpenComponent<MudNumericField<decimal>>(0);
                // The field allows 0, but InsertEntry still rejects any quantity that is not above
                // zero.
                c.AddAttribute(1, "Min", 0m);
                c.AddAttribute(2, "Format", "0.###");
                c.AddAttribute(3, "Variant", Variant.Outlined);
                c.AddAttribute(4, "Margin", Margin.Dense);
                c.AddAttribute(5, "HideSpinButtons", true);
                c.AddAttribute(6, "Value", s.Entry.Quantity);
                c.AddAttribute(7, "ValueChanged", EventCallback.Factory.Create<decimal>(this, v => s.Entry.Quantity = v));
                c.CloseComponent();
            }));
        }));
        b.CloseComponent();

        b.OpenElement(8, "div");
        b.AddAttribute(9, "class", "d-flex justify-end gap-2 mb-3");

        b.OpenComponent<MudButton>(10);
        b.AddAttribute(11, "Variant", Variant.Text);
        b.AddAttribute(12, "Color", Color.Default);
        b.AddAttribute(13, "Size", Size.Small);
        b.AddAttribute(14, "StartIcon", Icons.Material.Filled.Refresh);
        b.AddAttribute(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ResetEntry(s)));
        b.AddAttribute(16, "ChildContent", (RenderFragment)(t => t.AddContent(17, "جديد")));
        b.CloseComponent();

        b.OpenComponent<MudButton>(18);
        b.AddAttribute(19, "Variant", Variant.Filled);
        b.AddAttribute(20, "Color", Color.Primary);
        b.AddAttribute(21, "Size", Size.Small);
        // The icon and the label below both switch between insert and update mode based on
        // EditIndex.
        b.AddAttribute(22, "StartIcon", s.EditIndex >= 0 ? Icons.Material.Filled.Check : Icons.Material.Filled.Add);
        b.AddAttribute(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => InsertEntry(s)));
        b.AddAttribute(24, "ChildContent", (RenderFragment)(t => t.AddContent(25, s.EditIndex >= 0 ? "تحديث السطر" : "إدراج")));
        b.CloseComponent();

        b.CloseElement();

        b.OpenElement(26, "div");
        b.AddAttribute(27, "style", "overflow-x:auto;");
        b.OpenElement(28, "table");
        b.AddAttribute(29, "class", "erp-lines-table");
        b.AddMarkupContent(30, "<thead><tr><th style=\"width:44px;text-align:center;\">#</th>"
            + "<th style=\"min-width:260px;\">الصنف</th>"
            + "<th style=\"min-width:150px;\">الوحدة</th>"
            + "<th style=\"min-width:110px;text-align:center;\">الكمية</th>"
            + "<th style=\"width:96px;\"></th></tr></thead>");
        b.OpenElement(31, "tbody");

        // The running counter gives the zero-based row index. It is shown as idx + 1 and compared
        // with EditIndex to highlight the edited row.
        var n = 0;
        foreach (var line in s.Lines)
        {
            var idx = n++;
            b.OpenElement(32, "tr");
            // A null class value makes Blazor omit the attribute, so only the edited row carries
            // "line-editing".
            b.AddAttribute(33, "class", idx == s.EditIndex ? "line-editing" : null);
            // Keying rows by their LineVm instance keeps the diff tied to the right row when lines
            // are removed or replaced.
            b.SetKey(line);

            b.OpenElement(34, "td");
            b.AddAttribute(35, "style", "text-align:center;color:var(--mud-palette-text-secondary);");
            b.AddContent(36, idx + 1);
            b.CloseElement();

            b.OpenElement(37, "td");
            b.AddContent(38, line.Item?.Name);
            b.CloseElement();

            b.OpenElement(39, "td");
            b.AddContent(40, line.MeasureUnitName);
            b.CloseElement();

            b.OpenElement(41, "td");
            b.AddAttribute(42, "style", "text-align:center;direction:ltr;font-weight:600;");
            b.AddContent(43, line.Quantity.ToString("0.###"));
            b.CloseElement();

            b.OpenElement(44, "td");
            b.AddAttribute(45, "style", "text-align:center;white-space:nowrap;");

            b.OpenComponent<MudIconButton>(46);
            b.AddAttribute(47, "Icon", Icons.Material.Filled.Edit);
            b.AddAttribute(48, "Size", Size.Small);
            b.AddAttribute(49, "Color", Color.Primary);
            b.AddAttribute(50, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => EditLine(s, line)));
            b.CloseComponent();

            b.OpenComponent<MudIconButton>(51);
            b.AddAttribute(52, "Icon", Icons.Material.Filled.Delete);
            b.AddAttribute(53, "Size", Size.Small);
            b.AddAttribute(54, "Color", Color.Error);
            b.AddAttribute(55, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => RemoveLine(s, line)));
            b.CloseComponent();

            b.CloseElement();
            b.CloseElement();
        }

        b.CloseElement();
        b.CloseElement();
        b.CloseElement();

        // The empty-state hint appears below the table's header row only while the section has no
        // committed lines.
        if (s.Lines.Count == 0)
        {
            b.OpenComponent<MudText>(56);
            b.AddAttribute(57, "Align", Align.Center);
            b.AddAttribute(58, "Color", Color.Secondary);
            b.AddAttribute(59, "Class", "pa-3");
            b.AddAttribute(60, "ChildContent", (RenderFragment)(t => t.AddContent(61, "لا أصناف بعد — املأ الصفّ أعلاه واضغط «إدراج»")));
            b.CloseComponent();
        }

        b.CloseElement();
    };

    /// <summary>
    /// Checks the warehouse first. It then keeps only complete lines with a positive quantity and
    /// requires at least one line across both sections, so a raw-only or a finals-only process is
    /// accepted.
    /// </summary>
    private async Task SaveAsync()
    {
        if (_inventoryId == null)
        {
            Snackbar.Add("اختر المخزن", Severity.Warning);
            return;
        }

        var raw = _raw.Lines.Where(l => l.Item != null && l.MeasureUnitId != null && l.Quantity > 0).ToList();
        var fin = _fin.Lines.Where(l => l.Item != null && l.MeasureUnitId != null && l.Quantity > 0).ToList();
        if (raw.Count == 0 && fin.Count == 0)
        {
            Snackbar.Add("أضف مادة خام أو منتجاً واحداً على الأقل", Severity.Warning);
            return;
        }

        _model.InventoryId = _inventoryId.Value;
        _model.Date = _date ?? DateTime.Now;
        // Raw lines come first as detail type 1, then finals as type 2. Example: two raw lines and
        // one final produce three details typed 1, 1, 2 in that order.
        _model.ProcessDetails = raw.Select(l => ToDetail(l, 1))
            .Concat(fin.Select(l => ToDetail(l, 2))).ToList();

        _saving = true;
        var result = await Api.CreateAsync(_model);
        _saving = false;

        // On failure the page stays put with all lines intact, so the user can correct them and
        // save again.
        if (result.IsSuccess)
        {
            Snackbar.Add("تم حفظ عملية التصنيع", Severity.Success);
            Nav.NavigateTo("/manufacturing");
        }
        else
        {
            Snackbar.Add(result.Error ?? "تعذّر الحفظ", Severity.Error);
        }
    }

    /// <summary>
    /// The null-forgiving operators hold because SaveAsync passes only lines whose item and unit
    /// are set. The chosen unit id is sent as ItemMeasureUnitId.
    /// </summary>
    private static ManufacturingDetailForm ToDetail(LineVm l, int detailType) => new()
    {
        ItemId = l.Item!.Id,
        ItemMeasureUnitId = l.MeasureUnitId!.Value,
        Quantity = l.Quantity,
        DetailType = detailType,
    };
}

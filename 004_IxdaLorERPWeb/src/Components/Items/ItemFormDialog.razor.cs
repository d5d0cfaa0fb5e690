/*
 * Shows a MudBlazor dialog that adds a new item, or edits the item whose id is passed in, and
 * builds all of its markup by hand through RenderTreeBuilder calls. OnInitializedAsync starts the
 * number preload, the root categories, the measure units and, when editing, the item itself all at
 * once. It then fills the shared form model and clears the loading flag, so the form replaces the
 * spinner. The three category selects cascade: each change handler resets the levels below it,
 * fetches the next level's children and recomputes the model's category from the deepest level
 * chosen. SaveAsync validates the captured MudForm, checks the category and the unit rows, calls
 * create or update, and closes the dialog with Ok(true) on success.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Items;
using IxdaLor.ERP.Web.Services.Categories;
using IxdaLor.ERP.Web.Services.Items;
using IxdaLor.ERP.Web.Services.MeasureUnits;

namespace IxdaLor.ERP.Web.Components.Items;

public partial class ItemFormDialog : ComponentBase
{
    /// <summary>
    /// Supplied by the hosting MudBlazor dialog service; SaveAsync closes through it on success and
    /// Cancel dismisses through it, so the component only works when opened as a dialog.
    /// </summary>
    [CascadingParameter] MudBlazor.IMudDialogInstance MudDialog { get; set; } = default!;
    /// <summary>
    /// Null means add mode. A value switches the title, icon, section note, initial load, category
    /// fallback and save call to their edit variants.
    /// </summary>
    [Parameter] public Guid? ItemId { get; set; }
    /// <summary>Editing an existing row when its id is given, adding otherwise.</summary>
    private bool IsEdit => ItemId.HasValue;

    /// <summary>
    /// Injected services: the snackbar reports load and save outcomes, and the three APIs supply
    /// units, category levels and item data and persistence.
    /// </summary>
    [Inject] ISnackbar Snackbar { get; set; } = default!;
    [Inject] IMeasureUnitApi MeasureUnitApi { get; set; } = default!;
    [Inject] ICategoryApi CategoryApi { get; set; } = default!;
    [Inject] IItemApi ItemApi { get; set; } = default!;

    // انتبه للحالة القديمة الّي عنده قبل التعديل عشان تحفظهُ في الحفظ
    private Guid _originalCategoryId;

    // حقل نموذج عمل
    private MudForm _form = default!;
    // نموذج عمل
    private ItemForm _model = new();

    /// <summary>
    /// Starts true so the first render, which happens before OnInitializedAsync finishes, shows the
    /// spinner instead of a form bound to a half-filled model; it also keeps the Save button
    /// disabled during that time.
    /// </summary>
    private bool _loading = true;
    /// <summary>
    /// Set only around the create/update call in SaveAsync; it disables the Save button and swaps
    /// its caption while the request is pending.
    /// </summary>
    private bool _saving;
    // هل رقم الصنف المُعطى للأداة تلقائيا
    private bool _autoNumber;

    // قوائم الفئات والوحدات
    private List<KeyValueOption> _roots = new();
    // المستويات الثانية والثالثة
    private List<KeyValueOption> _children2 = new();
    /// <summary>
    /// Filled by OnCat2Changed with the children of the second-level choice; an empty list disables
    /// the third select.
    /// </summary>
    private List<KeyValueOption> _children3 = new();
    /// <summary>
    /// Loaded once in OnInitializedAsync; UnitName and SearchUnits read it to show and search unit
    /// names, and the autocomplete binds only the Guid keys.
    /// </summary>
    private List<KeyValueOption> _measureUnits = new();
    // المعرفات المختارة للفئات
    private Guid? _cat1, _cat2, _cat3;

    /// <summary>
    /// Builds the dialog as three fragments (title, content and actions) and then adds a style
    /// block. The sequence numbers passed to the builder are fixed per call site so the renderer
    /// can match frames between renders; a new call needs its own unique constant, not a computed
    /// value.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MudDialog>(0);
        builder.AddAttribute(1, "TitleContent", (RenderFragment)(title =>
        {
            title.OpenElement(2, "div");
            title.AddAttribute(3, "class", "d-flex align-center gap-2");
            title.OpenComponent<MudIcon>(4);
            // The icon path is chosen by IsEdit, so add and edit modes show different title icons.
            title.AddComponentParameter(5, "Icon", IsEdit
                ? "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17.25V21h3.75L17.81 9.94l-3.75-3.75L3 17.25zM20.71 7.04c.39-.39.39-1.02 0-1.41l-2.34-2.34c-.39-.39-1.02-.39-1.41 0l-1.83 1.83 3.75 3.75 1.83-1.83z\"/>"
                : "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V5c0-1.1-.9-2-2-2zm-2 10h-4v4h-2v-4H7v-2h4V7h2v4h4v2z\"/>");
            title.AddComponentParameter(6, "Color", Color.Primary);
            title.CloseComponent();
            title.OpenComponent<MudText>(8);
            title.AddComponentParameter(9, "Typo", Typo.h6);
            title.AddComponentParameter(10, "Style", "font-weight:700;");
            title.AddAttribute(11, "ChildContent", (RenderFragment)(text =>
                text.AddContent(12, IsEdit ? "تعديل صنف" : "إضافة صنف جديد")));
            title.CloseComponent();
            title.CloseElement();
        }));
        builder.AddAttribute(13, "DialogContent", (RenderFragment)(content =>
        {
            // While loading, only a spinner and a caption are emitted and the fragment returns
            // early; the MudForm and its reference capture are skipped, so _form stays unassigned
            // until the first render after loading ends.
            if (_loading)
            {
                content.OpenElement(14, "div");
                content.AddAttribute(15, "class", "d-flex flex-column align-center pa-10 gap-3");
                content.OpenComponent<MudProgressCircular>(16);
                content.AddComponentParameter(17, "Indeterminate", true);
                content.AddComponentParameter(18, "Color", Color.Primary);
                content.CloseComponent();
                content.OpenComponent<MudText>(20);
                content.AddComponentParameter(21, "Typo", Typo.body2);
                content.AddComponentParameter(22, "Color", Color.Secondary);
                content.AddAttribute(23, "ChildContent", (RenderFragment)(text =>
                    text.AddMarkupContent(24, "جارٍ التحميل...")));
                content.CloseComponent();
                content.CloseElement();
                // Returning here keeps the form out of the tree until OnInitializedAsync has
                // filled the model and the option lists.
                return;
            }
            // The form body comes from RenderFormContent, passed as a method group, so each render
            // of the dialog content rebuilds every field from the current model.
            content.OpenComponent<MudForm>(25);
            content.AddAttribute(26, "ChildContent", (RenderFragment)RenderFormContent);
            // Stores the live MudForm instance in _form, which SaveAsync uses for Validate and
            // IsValid. The capture is added after the component's attributes because the builder
            // expects attributes first.
            content.AddComponentReferenceCapture(392, reference => _form = (MudForm)reference);
            content.CloseComponent();
        }));
        builder.AddAttribute(393, "DialogActions", (RenderFragment)(actions =>
        {
            actions.OpenComponent<MudButton>(394);
            // Cancel runs no validation and makes no API call; it just dismisses the dialog.
            actions.AddComponentParameter(395, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Cancel));
            actions.AddComponentParameter(396, "Variant", Variant.Text);
            actions.AddComponentParameter(397, "Color", Color.Default);
            actions.AddAttribute(398, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(399, "إلغاء")));
            actions.CloseComponent();
            actions.OpenComponent<MudButton>(401);
            actions.AddComponentParameter(402, "Variant", Variant.Filled);
            actions.AddComponentParameter(403, "Color", Color.Primary);
            // Disabled while loading or saving, which blocks a second save request while one is
            // pending and blocks saving before the form exists.
            actions.AddComponentParameter(404, "Disabled", _saving || _loading);
            actions.AddComponentParameter(405, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M17 3H5c-1.11 0-2 .9-2 2v14c0 1.1.89 2 2 2h14c1.1 0 2-.9 2-2V7l-4-4zm-5 16c-1.66 0-3-1.34-3-3s1.34-3 3-3 3 1.34 3 3-1.34 3-3 3zm3-10H5V5h10v4z\"/>");
            // Clicking invokes SaveAsync, which performs all validation and may stop early with a
            // warning without closing the dialog.
            actions.AddComponentParameter(406, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            actions.AddAttribute(407, "ChildContent", (RenderFragment)(text =>
                text.AddContent(408, _saving ? "جارٍ الحفظ..." : "حفظ")));
            actions.CloseComponent();
        }));
        builder.CloseComponent();
        // The style block sits after the dialog component and defines the section-title and
        // section-note classes that the section headings in RenderFormContent use.
        builder.AddMarkupContent(410, "<style>\r\n    .section-title {\r\n        display: flex;\r\n        align-items: center;\r\n        font-weight: 700;\r\n        font-size: 0.95rem;\r\n        color: var(--mud-palette-primary);\r\n    }\r\n\r\n    .section-note {\r\n        font-size: 0.75rem;\r\n        font-weight: 400;\r\n        color: var(--mud-palette-text-secondary);\r\n        margin-inline-start: 8px;\r\n    }\r\n</style>");
    }

    /// <summary>
    /// Emits the five form sections in order: basic data, category, stock and alert, measure units,
    /// and options. Every input takes its Value from _model or the cascade fields and writes back
    /// through a ValueChanged lambda, so the model is the single source that SaveAsync sends.
    /// </summary>
    private void RenderFormContent(RenderTreeBuilder form)
    {
        // البيانات الأساسية
        form.OpenElement(27, "div");
        // Each section heading is a div with the section-title class, a small icon and a label;
        // the later sections repeat this pattern.
        form.AddAttribute(28, "class", "section-title mb-3 mt-1");
        form.OpenComponent<MudIcon>(29);
        form.AddComponentParameter(30, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,7h-5V4c0-1.1-0.9-2-2-2h-2C9.9,2,9,2.9,9,4v3H4C2.9,7,2,7.9,2,9v11c0,1.1,0.9,2,2,2h16c1.1,0,2-0.9,2-2V9 C22,7.9,21.1,7,20,7z M9,12c0.83,0,1.5,0.67,1.5,1.5S9.83,15,9,15s-1.5-0.67-1.5-1.5S8.17,12,9,12z M12,18H6v-0.75c0-1,2-1.5,3-1.5 s3,0.5,3,1.5V18z M13,9h-2V4h2V9z M18,16.5h-4V15h4V16.5z M18,13.5h-4V12h4V13.5z\"/></g>");
        form.AddComponentParameter(31, "Size", Size.Small);
        form.AddComponentParameter(32, "Class", "me-1");
        form.CloseComponent();
        form.AddMarkupContent(34, "<span>البيانات الأساسية</span>");
        form.CloseElement();
        // A three-cell grid: the name takes 8 of 12 columns on small screens and up, the item
        // number 4, and the country wraps onto a new row with width 4; on extra-small screens each
        // cell takes the full width.
        form.OpenComponent<MudGrid>(36);
        form.AddComponentParameter(37, "Spacing", 3);
        form.AddAttribute(38, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(39);
            grid.AddComponentParameter(40, "xs", 12);
            grid.AddComponentParameter(41, "sm", 8);
            grid.AddAttribute(42, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(43);
                item.AddComponentParameter(44, "Label", "اسم الصنف");
                item.AddComponentParameter(45, "Required", true);
                item.AddAttribute(46, "ChildContent", (RenderFragment)(field =>
                {
                    // Required and RequiredError let MudForm.Validate in SaveAsync mark an empty
                    // name, which makes IsValid false and stops the save.
                    field.OpenComponent<MudTextField<string>>(47);
                    field.AddComponentParameter(48, "Variant", Variant.Outlined);
                    field.AddComponentParameter(49, "Margin", Margin.Dense);
                    field.AddComponentParameter(50, "Placeholder", "أدخل اسم الصنف");
                    field.AddComponentParameter(51, "Required", true);
                    field.AddComponentParameter(52, "RequiredError", "اسم الصنف مطلوب");
                    field.AddComponentParameter(53, "Adornment", Adornment.Start);
                    field.AddComponentParameter(54, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M20,2H4C3,2,2,2.9,2,4v3.01C2,7.73,2.43,8.35,3,8.7V20c0,1.1,1.1,2,2,2h14c0.9,0,2-0.9,2-2V8.7c0.57-0.35,1-0.97,1-1.69V4 C22,2.9,21,2,20,2z M15,14H9v-2h6V14z M20,7H4V4h16V7z\"/></g>");
                    field.AddComponentParameter(55, "AdornmentColor", Color.Primary);
                    // Immediate writes the name to the model on every keystroke rather than on
                    // blur, so the value is current even if Save is clicked while focus is still
                    // in the field.
                    field.AddComponentParameter(56, "Immediate", true);
                    field.AddComponentParameter(57, "Value", _model.Name);
                    field.AddComponentParameter(58, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Name = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(60);
            grid.AddComponentParameter(61, "xs", 12);
            grid.AddComponentParameter(62, "sm", 4);
            grid.AddAttribute(63, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(64);
                item.AddComponentParameter(65, "Label", "رقم الصنف");
                item.AddComponentParameter(66, "Required", true);
                item.AddAttribute(67, "ChildContent", (RenderFragment)(field =>
                {
                    // Bound to the integer ItemNumber; in add mode it is pre-filled with the last
                    // number plus one, and the user may still overwrite it.
                    field.OpenComponent<MudNumericField<int>>(68);
                    field.AddComponentParameter(69, "Variant", Variant.Outlined);
                    field.AddComponentParameter(70, "Margin", Margin.Dense);
                    // Min of 1 keeps the item number positive as far as this field controls it.
                    field.AddComponentParameter(71, "Min", 1);
                    field.AddComponentParameter(72, "Required", true);
                    field.AddComponentParameter(73, "RequiredError", "الرقم مطلوب");
                    field.AddComponentParameter(74, "HideSpinButtons", true);
                    field.AddComponentParameter(75, "Adornment", Adornment.Start);
                    field.AddComponentParameter(76, "AdornmentIcon", "<path d=\"M20 10V8h-4V4h-2v4h-4V4H8v4H4v2h4v4H4v2h4v4h2v-4h4v4h2v-4h4v-2h-4v-4h4zm-6 4h-4v-4h4v4z\"/>");
                    // The helper text appears only when _autoNumber is true, which
                    // OnInitializedAsync sets only in add mode after a successful preload; passing
                    // null shows no helper text.
                    field.AddComponentParameter(77, "HelperText", _autoNumber ? "رقم تلقائي — يمكن تغييره" : null);
                    field.AddComponentParameter(78, "Value", _model.ItemNumber);
                    // The callback receives the parsed integer, so any text typed here reaches the
                    // model only as an int.
                    field.AddComponentParameter(79, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _model.ItemNumber = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(81);
            grid.AddComponentParameter(82, "xs", 12);
            grid.AddComponentParameter(83, "sm", 4);
            grid.AddAttribute(84, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(85);
                item.AddComponentParameter(86, "Label", "بلد المنشأ");
                item.AddAttribute(87, "ChildContent", (RenderFragment)(field =>
                {
                    // Country is optional: it has no Required flag, so an empty value passes form
                    // validation.
                    field.OpenComponent<MudTextField<string>>(88);
                    field.AddComponentParameter(89, "Variant", Variant.Outlined);
                    field.AddComponentParameter(90, "Margin", Margin.Dense);
                    field.AddComponentParameter(91, "Placeholder", "اختياري");
                    field.AddComponentParameter(92, "Value", _model.Country);
                    field.AddComponentParameter(93, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Country = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<MudDivider>(95);
        form.AddComponentParameter(96, "Class", "my-4");
        form.CloseComponent();

        // الفئة
        form.OpenElement(98, "div");
        form.AddAttribute(99, "class", "section-title mb-1");
        form.OpenComponent<MudIcon>(100);
        form.AddComponentParameter(101, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M22 11V3h-7v3H9V3H2v8h7V8h2v10h4v3h7v-8h-7v3h-2V8h2v3z\"/>");
        form.AddComponentParameter(102, "Size", Size.Small);
        form.AddComponentParameter(103, "Class", "me-1");
        form.CloseComponent();
        form.AddMarkupContent(105, "<span>الفئة</span>");
        // The note tells the user in edit mode that the stored category is kept unless a new one
        // is picked, which matches the fallback to _originalCategoryId when the cascade is
        // cleared.
        if (IsEdit)
        {
            form.AddMarkupContent(106, "<span class=\"section-note\">الفئة الحالية محفوظة — اختر فقط إن أردت تغييرها</span>");
        }
        form.CloseElement();
        // Three selects side by side, one per category level, each 4 of 12 columns wide on small
        // screens and up.
        form.OpenComponent<MudGrid>(108);
        form.AddComponentParameter(109, "Spacing", 3);
        form.AddAttribute(110, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(111);
            grid.AddComponentParameter(112, "xs", 12);
            grid.AddComponentParameter(113, "sm", 4);
            grid.AddAttribute(114, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(115);
                item.AddComponentParameter(116, "Label", "الفئة الأولى");
                item.AddAttribute(117, "ChildContent", (RenderFragment)(field =>
                {
                    // In edit mode the selects start empty even though the item already has a
                    // category; the loaded CategoryId stays in the model until a selection changes
                    // it.
                    field.OpenComponent<MudSelect<Guid?>>(118);
                    field.AddComponentParameter(119, "Value", _cat1);
                    // A selection, or clearing through Clearable, which sends null, goes to
                    // OnCat1Changed instead of a plain assignment, because a change must also
                    // reset and reload the lower levels.
                    field.AddComponentParameter(120, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnCat1Changed));
                    field.AddComponentParameter(121, "Variant", Variant.Outlined);
                    field.AddComponentParameter(122, "Margin", Margin.Dense);
                    field.AddComponentParameter(123, "Dense", true);
                    field.AddComponentParameter(124, "Placeholder", "اختر الفئة");
                    field.AddComponentParameter(125, "Clearable", true);
                    field.AddComponentParameter(126, "AnchorOrigin", Origin.BottomCenter);
                    field.AddAttribute(127, "ChildContent", (RenderFragment)(options =>
                    {
                        // The options are rebuilt from _roots on every render; each option's value
                        // is the category Guid and its text is the option's Value string.
                        foreach (var c in _roots)
                        {
                            options.OpenComponent<MudSelectItem<Guid?>>(128);
                            options.AddComponentParameter(129, "Value", (Guid?)c.Key);
                            options.AddAttribute(130, "ChildContent", (RenderFragment)(text => text.AddContent(131, c.Value)));
                            options.CloseComponent();
                        }
                    }));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(133);
            grid.AddComponentParameter(134, "xs", 12);
            grid.AddComponentParameter(135, "sm", 4);
            grid.AddAttribute(136, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(137);
                item.AddComponentParameter(138, "Label", "الفئة الثانية");
                item.AddAttribute(139, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudSelect<Guid?>>(140);
                    field.AddComponentParameter(141, "Value", _cat2);
                    // OnCat2Changed clears the third level and loads the children of the chosen
                    // second-level category.
                    field.AddComponentParameter(142, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnCat2Changed));
                    field.AddComponentParameter(143, "Variant", Variant.Outlined);
                    field.AddComponentParameter(144, "Margin", Margin.Dense);
                    field.AddComponentParameter(145, "Dense", true);
                    field.AddComponentParameter(146, "Placeholder", "اختر");
                    field.AddComponentParameter(147, "Clearable", true);
                    // Disabled until the chosen root has children. For example, a root with no
                    // sub-categories leaves this select disabled, and the root itself becomes the
                    // model's category.
                    field.AddComponentParameter(148, "Disabled", _children2.Count == 0);
                    field.AddComponentParameter(149, "AnchorOrigin", Origin.BottomCenter);
                    field.AddAttribute(150, "ChildContent", (RenderFragment)(options =>
                    {
                        foreach (var c in _children2)
                        {
                            options.OpenComponent<MudSelectItem<Guid?>>(151);
                            options.AddComponentParameter(152, "Value", (Guid?)c.Key);
                            options.AddAttribute(153, "ChildContent", (RenderFragment)(text => text.AddContent(154, c.Value)));
                            options.CloseComponent();
                        }
                    }));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(156);
            grid.AddComponentParameter(157, "xs", 12);
            grid.AddComponentParameter(158, "sm", 4);
            grid.AddAttribute(159, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(160);
                item.AddComponentParameter(161, "Label", "الفئة الثالثة");
                item.AddAttribute(162, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudSelect<Guid?>>(163);
                    field.AddComponentParameter(164, "Value", _cat3);
                    // Choosing at the third level fetches nothing, because no deeper level exists;
                    // the handler just updates the category.
                    field.AddComponentParameter(165, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnCat3Changed));
                    field.AddComponentParameter(166, "Variant", Variant.Outlined);
                    field.AddComponentParameter(167, "Margin", Margin.Dense);
                    field.AddComponentParameter(168, "Dense", true);
                    field.AddComponentParameter(169, "Placeholder", "اختر");
                    field.AddComponentParameter(170, "Clearable", true);
                    // Disabled while _children3 is empty, which covers both no second-level choice
                    // and a second-level category without children.
                    field.AddComponentParameter(171, "Disabled", _children3.Count == 0);
                    field.AddComponentParameter(172, "AnchorOrigin", Origin.BottomCenter);
                    field.AddAttribute(173, "ChildContent", (RenderFragment)(options =>
                    {
                        foreach (var c in _children3)
                        {
                            options.OpenComponent<MudSelectItem<Guid?>>(174);
                            options.AddComponentParameter(175, "Value", (Guid?)c.Key);
                            options.AddAttribute(176, "ChildContent", (RenderFragment)(text => text.AddContent(177, c.Value)));
                            options.CloseComponent();
                        }
                    }));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<MudDivider>(179);
        form.AddComponentParameter(180, "Class", "my-4");
        form.CloseComponent();

        // المخزون والتنبيه
        form.OpenElement(182, "div");
        form.AddAttribute(183, "class", "section-title mb-3");
        form.OpenComponent<MudIcon>(184);
        form.AddComponentParameter(185, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M22,21V7L12,3L2,7v14h5v-9h10v9H22z M11,19H9v2h2V19z M13,16h-2v2h2V16z M15,19h-2v2h2V19z\"/></g>");
        form.AddComponentParameter(186, "Size", Size.Small);
        form.AddComponentParameter(187, "Class", "me-1");
        form.CloseComponent();
        form.AddMarkupContent(189, "<span>المخزون والتنبيه</span>");
        form.CloseElement();
        // Three cells of 4 columns each: the minimum quantity, the alarm days and the tariff text.
        form.OpenComponent<MudGrid>(191);
        form.AddComponentParameter(192, "Spacing", 3);
        form.AddAttribute(193, "ChildContent", (RenderFragment)(grid =>
        {
            grid.OpenComponent<MudItem>(194);
            grid.AddComponentParameter(195, "xs", 12);
            grid.AddComponentParameter(196, "sm", 4);
            grid.AddAttribute(197, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(198);
                item.AddComponentParameter(199, "Label", "الحد الأدنى للكمية");
                item.AddAttribute(200, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudNumericField<int>>(201);
                    field.AddComponentParameter(202, "Variant", Variant.Outlined);
                    field.AddComponentParameter(203, "Margin", Margin.Dense);
                    // Min 0 lets the minimum quantity be zero, unlike the item number and the unit
                    // quantity, which start at 1.
                    field.AddComponentParameter(204, "Min", 0);
                    field.AddComponentParameter(205, "HideSpinButtons", true);
                    field.AddComponentParameter(206, "Adornment", Adornment.Start);
                    field.AddComponentParameter(207, "AdornmentIcon", "<rect fill=\"none\" height=\"24\" width=\"24\"/><path d=\"M13,10h-2V8h2V10z M13,6h-2V1h2V6z M7,18c-1.1,0-1.99,0.9-1.99,2S5.9,22,7,22s2-0.9,2-2S8.1,18,7,18z M17,18 c-1.1,0-1.99,0.9-1.99,2s0.89,2,1.99,2s2-0.9,2-2S18.1,18,17,18z M8.1,13h7.45c0.75,0,1.41-0.41,1.75-1.03L21,4.96L19.25,4l-3.7,7 H8.53L4.27,2H1v2h2l3.6,7.59l-1.35,2.44C4.52,15.37,5.48,17,7,17h12v-2H7L8.1,13z\"/>");
                    field.AddComponentParameter(208, "Value", _model.MinimumQuantity);
                    field.AddComponentParameter(209, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _model.MinimumQuantity = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(211);
            grid.AddComponentParameter(212, "xs", 12);
            grid.AddComponentParameter(213, "sm", 4);
            grid.AddAttribute(214, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(215);
                item.AddComponentParameter(216, "Label", "أيام التنبيه (الصلاحية)");
                item.AddAttribute(217, "ChildContent", (RenderFragment)(field =>
                {
                    field.OpenComponent<MudNumericField<int>>(218);
                    field.AddComponentParameter(219, "Variant", Variant.Outlined);
                    field.AddComponentParameter(220, "Margin", Margin.Dense);
                    // Alarm days also accept zero; there is no Required flag, so the field's
                    // current number is always sent.
                    field.AddComponentParameter(221, "Min", 0);
                    field.AddComponentParameter(222, "HideSpinButtons", true);
                    field.AddComponentParameter(223, "Adornment", Adornment.Start);
                    field.AddComponentParameter(224, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M7.58 4.08L6.15 2.65C3.75 4.48 2.17 7.3 2.03 10.5h2c.15-2.65 1.51-4.97 3.550-6.42zm12.39 6.42h2c-.15-3.2-1.73-6.02-4.12-7.85l-1.42 1.43c2.02 1.45 3.39 3.77 3.54 6.42zM18 11c0-3.07-1.64-5.64-4.5-6.32V4c0-.83-.67-1.5-1.5-1.5s-1.5.67-1.5 1.5v.68C7.63 5.36 6 7.92 6 11v5l-2 2v1h16v-1l-2-2v-5zm-6 11c.14 0 .27-.01.4-.04.65-.14 1.18-.58 1.44-1.18.1-.24.15-.5.15-.78h-4c.01 1.1.9 2 2.01 2z\"/>".Replace("3.550-6.42", "3.55-6.42"));
                    field.AddComponentParameter(225, "Value", _model.NumberAlarmDays);
                    field.AddComponentParameter(226, "ValueChanged", EventCallback.Factory.Create<int>(this, value => _model.NumberAlarmDays = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();

            grid.OpenComponent<MudItem>(228);
            grid.AddComponentParameter(229, "xs", 12);
            grid.AddComponentParameter(230, "sm", 4);
            grid.AddAttribute(231, "ChildContent", (RenderFragment)(item =>
            {
                item.OpenComponent<FormField>(232);
                item.AddComponentParameter(233, "Label", "التعرفة الجمركية");
                item.AddAttribute(234, "ChildContent", (RenderFragment)(field =>
                {
                    // The tariff is free text and optional, so a blank value passes validation.
                    field.OpenComponent<MudTextField<string>>(235);
                    field.AddComponentParameter(236, "Variant", Variant.Outlined);
                    field.AddComponentParameter(237, "Margin", Margin.Dense);
                    field.AddComponentParameter(238, "Placeholder", "اختياري");
                    field.AddComponentParameter(239, "Value", _model.Tariff);
                    field.AddComponentParameter(240, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Tariff = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            grid.CloseComponent();
        }));
        form.CloseComponent();

        form.OpenComponent<MudDivider>(242);
        form.AddComponentParameter(243, "Class", "my-4");
        form.CloseComponent();

        // وحدات القياس
        form.OpenElement(245, "div");
        // The header row puts the section title on one side and the add button on the other, with
        // MudSpacer pushing them apart.
        form.AddAttribute(246, "class", "d-flex align-center mb-2");
        form.OpenElement(247, "div");
        form.AddAttribute(248, "class", "section-title");
        form.OpenComponent<MudIcon>(249);
        form.AddComponentParameter(250, "Icon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><g><path d=\"M14,11V8c4.56-0.58,8-3.1,8-6H2c0,2.9,3.44,5.42,8,6l0,3c-3.68,0.73-8,3.61-8,11h6v-2H4.13c0.93-6.83,6.65-7.2,7.87-7.2 s6.94,0.37,7.87,7.2H16v2h6C22,14.61,17.68,11.73,14,11z M12,22c-1.1,0-2-0.9-2-2c0-0.55,0.22-1.05,0.59-1.41 C11.39,17.79,16,16,16,16s-1.79,4.61-2.59,5.41C13.05,21.78,12.55,22,12,22z\"/></g>");
        form.AddComponentParameter(251, "Size", Size.Small);
        form.AddComponentParameter(252, "Class", "me-1");
        form.CloseComponent();
        form.AddMarkupContent(254, "<span>وحدات القياس</span>");
        form.CloseElement();
        form.OpenComponent<MudSpacer>(256);
        form.CloseComponent();
        form.OpenComponent<MudButton>(258);
        form.AddComponentParameter(259, "Variant", Variant.Text);
        form.AddComponentParameter(260, "Color", Color.Primary);
        form.AddComponentParameter(261, "Size", Size.Small);
        form.AddComponentParameter(262, "StartIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M19 13h-6v6h-2v-6H5v-2h6V5h2v6h6v2z\"/>");
        // AddUnitRow appends a fresh ItemMeasureUnitForm to the model's list; the re-render after
        // the click shows it as a new row.
        form.AddComponentParameter(263, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, AddUnitRow));
        form.AddAttribute(264, "ChildContent", (RenderFragment)(text => text.AddMarkupContent(265, "إضافة وحدة")));
        form.CloseComponent();
        form.CloseElement();
        // OnInitializedAsync adds one row whenever the loaded list is empty, so this warning
        // normally appears only after the user has deleted every row; SaveAsync also refuses an
        // empty list.
        if (_model.ItemMeasureUnits.Count == 0)
        {
            form.OpenComponent<MudAlert>(266);
            form.AddComponentParameter(267, "Severity", Severity.Warning);
            form.AddComponentParameter(268, "Dense", true);
            form.AddComponentParameter(269, "Variant", Variant.Outlined);
            form.AddAttribute(270, "ChildContent", (RenderFragment)(text =>
                text.AddMarkupContent(271, "وحدة قياس واحدة على الأقل مطلوبة لحفظ الصنف.")));
            form.CloseComponent();
        }
        // Pairs each row with its position; each row's fields write straight into that row object,
        // and the delete button uses the position.
        foreach (var (unit, i) in _model.ItemMeasureUnits.Select((u, index) => (u, index)))
        {
            // Every row uses the same sequence numbers and carries no key, so the renderer matches
            // row components by position from one render to the next.
            form.OpenComponent<MudPaper>(272);
            form.AddComponentParameter(273, "Outlined", true);
            form.AddComponentParameter(274, "Class", "pa-3 mb-2");
            form.AddAttribute(275, "ChildContent", (RenderFragment)(paper =>
            {
                paper.OpenComponent<MudGrid>(276);
                paper.AddComponentParameter(277, "Spacing", 3);
                paper.AddComponentParameter(278, "Class", "align-end");
                paper.AddAttribute(279, "ChildContent", (RenderFragment)(grid =>
                {
                    grid.OpenComponent<MudItem>(280);
                    grid.AddComponentParameter(281, "xs", 12);
                    grid.AddComponentParameter(282, "sm", 4);
                    grid.AddAttribute(283, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(284);
                        item.AddComponentParameter(285, "Label", "الوحدة");
                        item.AddComponentParameter(286, "Required", true);
                        item.AddAttribute(287, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudAutocomplete<Guid>>(288);
                            // SearchUnits filters the in-memory unit list without a server call;
                            // an empty or whitespace query returns the first 50 units, and
                            // otherwise units whose name contains the text, ignoring case. For
                            // example, "bo" matches "Box" and "BOTTLE".
                            field.AddComponentParameter(289, "SearchFunc", new Func<string, CancellationToken, Task<IEnumerable<Guid>>>(SearchUnits));
                            // Turns the bound Guid into its display name through UnitName, which
                            // returns an empty string for an id that is not in _measureUnits, such
                            // as Guid.Empty on a new row.
                            field.AddComponentParameter(290, "ToStringFunc", new Func<Guid, string>(UnitName));
                            field.AddComponentParameter(291, "Variant", Variant.Outlined);
                            field.AddComponentParameter(292, "Margin", Margin.Dense);
                            field.AddComponentParameter(293, "Dense", true);
                            field.AddComponentParameter(294, "Placeholder", "ابحث عن الوحدة");
                            // MaxItems of 50 matches the Take(50) inside SearchUnits, so a search
                            // result never exceeds the list's cap.
                            field.AddComponentParameter(295, "MaxItems", (int?)50);
                            field.AddComponentParameter(296, "ResetValueOnEmptyText", false);
                            // Coercion, empty-text reset and clearing are all turned off, so the
                            // row keeps its chosen unit id while the text box changes, and only
                            // choosing a suggestion writes a new id.
                            field.AddComponentParameter(297, "CoerceValue", false);
                            field.AddComponentParameter(298, "Clearable", false);
                            field.AddComponentParameter(299, "Adornment", Adornment.End);
                            field.AddComponentParameter(300, "AdornmentIcon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M15.5 14h-.79l-.28-.27C15.41 12.59 16 11.11 16 9.5 16 5.91 13.09 3 9.5 3S3 5.91 3 9.5 5.91 16 9.5 16c1.61 0 3.09-.59 4.23-1.57l.27.28v.79l5 4.99L20.49 19l-4.99-5zm-6 0C7.01 14 5 11.99 5 9.5S7.01 5 9.5 5 14 7.01 14 9.5 11.99 14 9.5 14z\"/>");
                            field.AddComponentParameter(301, "Value", unit.MeasureUnitId);
                            // The lambda captures this row's object, so choosing a unit updates
                            // only that row's MeasureUnitId, which SaveAsync later checks against
                            // Guid.Empty.
                            field.AddComponentParameter(302, "ValueChanged", EventCallback.Factory.Create<Guid>(this, value => unit.MeasureUnitId = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(304);
                    grid.AddComponentParameter(305, "xs", 6);
                    grid.AddComponentParameter(306, "sm", 2);
                    grid.AddAttribute(307, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(308);
                        item.AddComponentParameter(309, "Label", "الكمية");
                        item.AddAttribute(310, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudNumericField<int>>(311);
                            field.AddComponentParameter(312, "Variant", Variant.Outlined);
                            field.AddComponentParameter(313, "Margin", Margin.Dense);
                            // Quantity starts at a minimum of 1 in the field; the form sends the
                            // number as typed within that bound.
                            field.AddComponentParameter(314, "Min", 1);
                            field.AddComponentParameter(315, "HideSpinButtons", true);
                            field.AddComponentParameter(316, "Value", unit.Quantity);
                            field.AddComponentParameter(317, "ValueChanged", EventCallback.Factory.Create<int>(this, value => unit.Quantity = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(319);
                    grid.AddComponentParameter(320, "xs", 6);
                    grid.AddComponentParameter(321, "sm", 2);
                    grid.AddAttribute(322, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(323);
                        item.AddComponentParameter(324, "Label", "السعر");
                        item.AddAttribute(325, "ChildContent", (RenderFragment)(field =>
                        {
                            field.OpenComponent<MudNumericField<decimal>>(326);
                            // The format "0.##" shows up to two decimal places and drops trailing
                            // zeros. For example, 12.50 shows as "12.5" and 7 shows as "7".
                            field.AddComponentParameter(327, "Format", "0.##");
                            field.AddComponentParameter(328, "Variant", Variant.Outlined);
                            field.AddComponentParameter(329, "Margin", Margin.Dense);
                            // Price may be zero but not negative, through the field's Min of 0m.
                            field.AddComponentParameter(330, "Min", 0m);
                            field.AddComponentParameter(331, "HideSpinButtons", true);
                            field.AddComponentParameter(332, "Value", unit.Price);
                            field.AddComponentParameter(333, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => unit.Price = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(335);
                    grid.AddComponentParameter(336, "xs", 10);
                    grid.AddComponentParameter(337, "sm", 3);
                    grid.AddAttribute(338, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<FormField>(339);
                        item.AddComponentParameter(340, "Label", "الباركود");
                        item.AddAttribute(341, "ChildContent", (RenderFragment)(field =>
                        {
                            // The barcode is optional free text stored per unit row, not per item.
                            field.OpenComponent<MudTextField<string>>(342);
                            field.AddComponentParameter(343, "Variant", Variant.Outlined);
                            field.AddComponentParameter(344, "Margin", Margin.Dense);
                            field.AddComponentParameter(345, "Placeholder", "اختياري");
                            field.AddComponentParameter(346, "Adornment", Adornment.Start);
                            field.AddComponentParameter(347, "AdornmentIcon", "<g><rect fill=\"none\" height=\"24\" width=\"24\"/></g><path d=\"M15,21h-2v-2h2V21z M13,14h-2v5h2V14z M21,12h-2v4h2V12z M19,10h-2v2h2V10z M7,12H5v2h2V12z M5,10H3v2h2V10z M12,5h2V3h-2V5 z M4.5,4.5v3h3v-3H4.5z M9,9H3V3h6V9z M4.5,16.5v3h3v-3H4.5z M9,21H3v-6h6V21z M16.5,4.5v3h3v-3H16.5z M21,9h-6V3h6V9z M19,19v-3 l-4,0v2h2v3h4v-2H19z M17,12l-4,0v2h4V12z M13,10H7v2h2v2h2v-2h2V10z M14,9V7h-2V5h-2v4L14,9z M6.75,5.25h-1.5v1.5h1.5V5.25z M6.75,17.25h-1.5v1.5h1.5V17.25z M18.75,5.25h-1.5v1.5h1.5V5.25z\"/>");
                            field.AddComponentParameter(348, "Value", unit.Barcode);
                            field.AddComponentParameter(349, "ValueChanged", EventCallback.Factory.Create<string>(this, value => unit.Barcode = value));
                            field.CloseComponent();
                        }));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();

                    grid.OpenComponent<MudItem>(351);
                    // The delete cell is 2 of 12 columns on extra-small screens and 1 on small
                    // screens and up, so the row totals 12 on both (12 | 6+6 | 10+2 on
                    // extra-small; 4+2+2+3+1 on small).
                    grid.AddComponentParameter(352, "xs", 2);
                    grid.AddComponentParameter(353, "sm", 1);
                    grid.AddComponentParameter(354, "Class", "d-flex justify-center pb-2");
                    grid.AddAttribute(355, "ChildContent", (RenderFragment)(item =>
                    {
                        item.OpenComponent<MudIconButton>(356);
                        item.AddComponentParameter(357, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6 19c0 1.1.9 2 2 2h8c1.1 0 2-.9 2-2V7H6v12zM19 4h-3.5l-1-1h-5l-1 1H5v2h14V4z\"/>");
                        item.AddComponentParameter(358, "Color", Color.Error);
                        item.AddComponentParameter(359, "Size", Size.Small);
                        // Removes by the position captured when this row was drawn. The list is
                        // redrawn afterwards, so the rows that follow get new positions; for
                        // example, deleting position 1 of three rows makes the former position 2
                        // become position 1.
                        item.AddComponentParameter(360, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _model.ItemMeasureUnits.RemoveAt(i)));
                        item.CloseComponent();
                    }));
                    grid.CloseComponent();
                }));
                paper.CloseComponent();
            }));
            form.CloseComponent();
        }

        form.OpenComponent<MudDivider>(361);
        form.AddComponentParameter(362, "Class", "my-4");
        form.CloseComponent();

        // الخيارات
        form.OpenElement(364, "div");
        form.AddAttribute(365, "class", "section-title mb-2");
        form.OpenComponent<MudIcon>(366);
        form.AddComponentParameter(367, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M3 17v2h6v-2H3zM3 5v2h10V5H3zm10 16v-2h8v-2h-8v-2h-2v6h2zM7 9v2H3v2h4v2h2V9H7zm14 4v-2H11v2h10zm-6-4h2V7h4V5h-4V3h-2v6z\"/>");
        form.AddComponentParameter(368, "Size", Size.Small);
        form.AddComponentParameter(369, "Class", "me-1");
        form.CloseComponent();
        form.AddMarkupContent(371, "<span>الخيارات</span>");
        form.CloseElement();
        form.OpenElement(373, "div");
        form.AddAttribute(374, "class", "d-flex flex-wrap gap-6 px-1");
        // Three boolean switches for sizing, the sales alert and the purchase alert; each writes
        // its flag straight into the model.
        form.OpenComponent<MudSwitch<bool>>(375);
        form.AddComponentParameter(376, "Label", "صنف بمقاسات");
        form.AddComponentParameter(377, "Color", Color.Primary);
        form.AddComponentParameter(378, "Value", _model.IsSizing);
        form.AddComponentParameter(379, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.IsSizing = value));
        form.CloseComponent();
        form.OpenComponent<MudSwitch<bool>>(381);
        form.AddComponentParameter(382, "Label", "تنبيه في المبيعات");
        form.AddComponentParameter(383, "Color", Color.Primary);
        form.AddComponentParameter(384, "Value", _model.AlertInSales);
        form.AddComponentParameter(385, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.AlertInSales = value));
        form.CloseComponent();
        form.OpenComponent<MudSwitch<bool>>(387);
        form.AddComponentParameter(388, "Label", "تنبيه في المشتريات");
        form.AddComponentParameter(389, "Color", Color.Primary);
        form.AddComponentParameter(390, "Value", _model.AlertInPurchase);
        form.AddComponentParameter(391, "ValueChanged", EventCallback.Factory.Create<bool>(this, value => _model.AlertInPurchase = value));
        form.CloseComponent();
        // Closes the options wrapper that groups the switches into a wrapping flex row.
        form.CloseElement();
    }

    // أسم للمعرف في القائمة
    // يسترجع القيمة النصية لوحده القياس بمعرفها
    // إذا لم توجد يرجع نصًا فارغًا
    private string UnitName(Guid id) => _measureUnits.FirstOrDefault(m => m.Key == id)?.Value ?? string.Empty;

    // بحث عن وحدة قياس غير حساس لحالة الأحرف
    private Task<IEnumerable<Guid>> SearchUnits(string value, CancellationToken ct)
        => Task.FromResult(
            (string.IsNullOrWhiteSpace(value)
                ? _measureUnits
                : _measureUnits.Where(m => m.Value != null && m.Value.Contains(value, StringComparison.OrdinalIgnoreCase)))
            .Take(50).Select(m => m.Key));

    // وحدة قياس إضافية
    private void AddUnitRow() => _model.ItemMeasureUnits.Add(new ItemMeasureUnitForm());

    /// <summary>
    /// Starts all four requests before awaiting any, so they run concurrently; the results are then
    /// awaited one at a time. An unsuccessful category, unit or item result shows its error, or a
    /// fallback text, in the snackbar, and loading continues with the defaults.
    /// </summary>
    protected override async Task OnInitializedAsync()
    {
        // The preload is requested in edit mode too, but its result is used only in add mode.
        var preloadTask = ItemApi.PreloadAsync();
        var rootsTask = CategoryApi.GetChildrenAsync(null);
        var unitsTask = MeasureUnitApi.GetAllAsync();
        // In add mode no item request is made, and the null task skips the edit block below.
        var itemTask = IsEdit ? ItemApi.GetAsync(ItemId!.Value) : null;

        var preload = await preloadTask;
        // Only a new item gets the auto number; a failed or empty preload leaves ItemNumber at the
        // model's default and _autoNumber false, so no helper text is shown.
        if (preload.IsSuccess && preload.Value is not null && !IsEdit)
        {
            // The next number is one past the last one reported. For example, if LastItemNumber is
            // 41, the field starts at 42.
            _model.ItemNumber = preload.Value.LastItemNumber + 1;
            _autoNumber = true;
        }

        var roots = await rootsTask;
        // Replaces the empty root list only on success with a value; otherwise _roots stays empty
        // and the first select shows no options.
        if (roots.IsSuccess && roots.Value is not null) _roots = roots.Value;
        else Snackbar.Add(roots.Error ?? "تعذّر تحميل الفئات", Severity.Error);

        var units = await unitsTask;
        // On failure _measureUnits stays empty, so every unit search returns nothing and UnitName
        // gives empty text.
        if (units.IsSuccess && units.Value is not null) _measureUnits = units.Value;
        else Snackbar.Add(units.Error ?? "تعذّر تحميل وحدات القياس", Severity.Error);

        if (itemTask is not null)
        {
            // Awaited last, after the option lists, so the model is replaced only once all the
            // lookups have settled.
            var r = await itemTask;
            if (r.IsSuccess && r.Value is not null)
            {
                var d = r.Value;
                // Builds a fresh model rather than patching the existing one. Each unit row keeps
                // its Id and both extra prices, which have no inputs in this form, so they go back
                // to the API exactly as loaded.
                _model = new ItemForm
                {
                    Name = d.Name,
                    Country = d.Country,
                    ItemNumber = d.ItemNumber,
                    Tariff = d.Tariff,
                    MinimumQuantity = d.MinimumQuantity,
                    NumberAlarmDays = d.NumberAlarmDays,
                    CategoryId = d.CategoryId,
                    AlertInSales = d.AlertInSales,
                    AlertInPurchase = d.AlertInPurchase,
                    IsSizing = d.IsSizing,
                    ItemMeasureUnits = d.ItemMeasureUnits.Select(u => new ItemMeasureUnitForm
                    {
                        Id = u.Id,
                        MeasureUnitId = u.MeasureUnitId,
                        Quantity = u.Quantity,
                        Price = u.Price,
                        SecondPrice = u.SecondPrice,
                        ThirdPrice = u.ThirdPrice,
                        Barcode = u.Barcode
                    }).ToList()
                };
                // Remembered so that clearing the category cascade in edit mode falls back to the
                // stored category. If the item load fails, this stays Guid.Empty, and SaveAsync
                // then rejects the save until a category is chosen.
                _originalCategoryId = d.CategoryId;
            }
            else Snackbar.Add(r.Error ?? "تعذّر تحميل الصنف", Severity.Error);
        }

        // الصنف يجب أن يحوي وحدة قياس واحدة على الأقل
        if (_model.ItemMeasureUnits.Count == 0) AddUnitRow();
        // Clearing the flag here, after the model and lists are final, lets the render that
        // follows initialization show the full form in place of the spinner.
        _loading = false;
    }

    /// <summary>
    /// Handles a change at the first level. It resets both lower selections and lists, fetches the
    /// children of the new root, and then recomputes the model's category. The component re-renders
    /// after the await, because the handler runs through an EventCallback.
    /// </summary>
    private async Task OnCat1Changed(Guid? value)
    {
        // The lower choices belong to the previous root, so they are nulled first; otherwise a
        // stale second or third level would win in the deepest-level calculation.
        _cat1 = value; _cat2 = _cat3 = null;
        // Clearing before the fetch means the lower selects show nothing from the old root while
        // the request is pending, and stay empty if it fails.
        _children2.Clear(); _children3.Clear();
        if (value.HasValue)
        {
            // Only a non-null choice is fetched; clearing the select (null) skips the request and
            // leaves both child lists empty.
            var r = await CategoryApi.GetChildrenAsync(value.Value);
            if (r.IsSuccess && r.Value is not null) _children2 = r.Value;
        }
        // Uses the deepest of the three choices, then the original category in edit mode, and
        // Guid.Empty in add mode. For example, with root R and second level S chosen, CategoryId
        // becomes S; clearing R in add mode gives Guid.Empty.
        ApplyDeepestCategory();
    }

    /// <summary>
    /// Same pattern one level lower: it resets the third level, loads the children of the
    /// second-level choice and recomputes the category, while the first level stays as it is.
    /// </summary>
    private async Task OnCat2Changed(Guid? value)
    {
        // If the second level is cleared, the category falls back to the first-level choice
        // through the deepest-level calculation.
        _cat2 = value; _cat3 = null;
        _children3.Clear();
        if (value.HasValue)
        {
            var r = await CategoryApi.GetChildrenAsync(value.Value);
            if (r.IsSuccess && r.Value is not null) _children3 = r.Value;
        }
        ApplyDeepestCategory();
    }

    /// <summary>
    /// Needs no fetch because there is no fourth level. It returns a completed task so it matches
    /// the Guid? callback shape used by the other levels.
    /// </summary>
    private Task OnCat3Changed(Guid? value)
    {
        _cat3 = value;
        ApplyDeepestCategory();
        return Task.CompletedTask;
    }

    // الطلب النهائي يعتمد الحفظ آخر المستويات المختارة
    private void ApplyDeepestCategory() => _model.CategoryId = _cat3 ?? _cat2 ?? _cat1 ?? (IsEdit ? _originalCategoryId : Guid.Empty);

    /// <summary>
    /// Runs the checks in order: form validation, then category, then at least one unit row, then a
    /// unit on every row. Each failing check shows a warning and returns without calling the API or
    /// closing the dialog.
    /// </summary>
    private async Task SaveAsync()
    {
        // Validate runs the Required rules on the captured MudForm; IsValid reflects the result,
        // so an empty name or item number stops here.
        await _form.Validate();
        if (!_form.IsValid) return;

        // Guid.Empty means nothing was chosen in add mode, or the edit fallback was itself empty;
        // in edit mode the original category normally passes this check even if the selects were
        // never touched.
        if (_model.CategoryId == Guid.Empty)
        {
            Snackbar.Add("اختر الفئة من الشجرة أولاً", Severity.Warning);
            return;
        }
        // A second guard beside the warning alert in the form: the user can delete every row, and
        // the API request is not sent with none.
        if (_model.ItemMeasureUnits.Count == 0)
        {
            Snackbar.Add("أضف وحدة قياس واحدة على الأقل", Severity.Warning);
            return;
        }
        // Catches rows whose autocomplete never got a choice. For example, an added row left blank
        // still has Guid.Empty and blocks the save.
        if (_model.ItemMeasureUnits.Any(u => u.MeasureUnitId == Guid.Empty))
        {
            Snackbar.Add("اختر الوحدة لكل سطر وحدات القياس", Severity.Warning);
            return;
        }

        // Set before the request and reset after it, whatever the outcome; a successful save then
        // closes the dialog.
        _saving = true;
        // Edit mode sends the whole model to the update call with the item's id, and add mode
        // sends it to create; both return a result with IsSuccess, Error and FieldErrors.
        var result = IsEdit
            ? await ItemApi.UpdateAsync(ItemId!.Value, _model)
            : await ItemApi.CreateAsync(_model);
        _saving = false;

        if (result.IsSuccess)
        {
            Snackbar.Add(IsEdit ? "تم تعديل الصنف بنجاح" : "تمت إضافة الصنف بنجاح", Severity.Success);
            // Closes with Ok(true) as the dialog result, and only on success; on failure the
            // dialog stays open so the user can correct the input and retry.
            MudDialog.Close(DialogResult.Ok(true));
        }
        else
        {
            // Joins every message from every field-error entry, in order, with " | " after a dash.
            // For example, messages X and Y with no Error text give the fallback text followed by
            // " — X | Y".
            var detail = result.FieldErrors is { Count: > 0 }
                ? " — " + string.Join(" | ", result.FieldErrors.SelectMany(e => e.Value))
                : string.Empty;
            // Shows the server's error text when present, otherwise the generic failure text, with
            // the field details appended, or nothing appended when there are none.
            Snackbar.Add((result.Error ?? "تعذّر حفظ الصنف") + detail, Severity.Error);
        }
    }

    /// <summary>
    /// Dismisses through the cascaded dialog instance, which reports a cancelled result instead of
    /// Ok.
    /// </summary>
    private void Cancel() => MudDialog.Cancel();
}

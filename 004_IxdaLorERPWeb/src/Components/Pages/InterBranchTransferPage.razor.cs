/*
 * A Blazor page, built by hand with RenderTreeBuilder, that moves a cash amount from a treasury
 * account of the user's own branch to another branch, behind the "InterBranchTransfer"
 * authorization policy. On initialization it loads preload data from IInterBranchTransferApi:
 * source accounts with balances, target branches and a suggested number. Picking a target branch
 * fetches that branch's accounts into a second list. The submit button checks the selections,
 * copies them into the shared form model and posts it. Render callbacks read private fields that
 * the event callbacks write, and a successful save reloads the preload data so balances and the
 * suggested number refresh.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using MudBlazor;
using IxdaLor.ERP.Web.Components.Shared;
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Pages {
    [Route("/inter-branch-transfer")]
    public class InterBranchTransferPage : ComponentBase {
        private const string HeaderIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M21 18v1c0 1.1-.9 2-2 2H5c-1.11 0-2-.9-2-2V5c0-1.1.89-2 2-2h14c1.1 0 2 .9 2 2v1h-9c-1.11 0-2 .9-2 2v8c0 1.1.89 2 2 2h9zm-9-2h10V8H12v8zm4-2.5c-.83 0-1.5-.67-1.5-1.5s.67-1.5 1.5-1.5 1.5.67 1.5 1.5-.67 1.5-1.5 1.5z\"/>";
        private const string TransferIcon = "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M6.99 11L3 15l3.99 4v-3H14v-2H6.99v-3zM21 9l-3.99-4v3H10v2h7.01v3L21 9z\"/>";
        /// <summary>
        /// Whitespace text emitted between grid items; each use gets its own sequence number, so
        /// the diff treats them as separate positions.
        /// </summary>
        private const string ItemSpacing = "\r\n                        ";

        [Inject]
        private ISnackbar Snackbar { get; set; } = default!;

        [Inject]
        private IInterBranchTransferApi Api { get; set; } = default!;

        /// <summary>
        /// Set by the reference capture in BuildAuthorizedContent once the form has rendered; null
        /// before that and while the loading bar is shown.
        /// </summary>
        private MudForm? _form;
        /// <summary>
        /// Starts true so the first render, which happens while PreloadAsync is still awaited,
        /// shows the progress bar instead of the form; OnInitializedAsync clears it whether the
        /// preload succeeds or fails.
        /// </summary>
        private bool _loading = true;
        /// <summary>
        /// True only while CreateAsync is awaited; the submit button reads it to disable itself and
        /// change its label.
        /// </summary>
        private bool _saving;
        /// <summary>
        /// Replaced only when PreloadAsync succeeds with a value; on failure the previous value
        /// stays, including the initial empty instance.
        /// </summary>
        private InterBranchPreload _preload = new();
        /// <summary>
        /// Request object passed to CreateAsync; Number and Note are bound to it directly, and the
        /// other fields are copied in by SaveAsync only after validation.
        /// </summary>
        private InterBranchTransferForm _model = new();
        /// <summary>
        /// Selections are kept as nullable fields apart from the model so "nothing chosen" can be
        /// detected in SaveAsync before the model's non-null fields are filled.
        /// </summary>
        private Guid? _sourceAccountId;
        private Guid? _targetDepartmentId;
        /// <summary>
        /// Options for the target-account select; emptied on every branch change and refilled only
        /// by a matching TargetAccountsAsync response.
        /// </summary>
        private List<KeyValueRef> _targetAccounts = new();
        private Guid? _targetAccountId;
        private decimal _value;
        /// <summary>
        /// Defaults to the time the component is created; if the picker is cleared it becomes null
        /// and SaveAsync falls back to DateTime.Now.
        /// </summary>
        private DateTime? _date = DateTime.Now;

        /// <summary>
        /// Sequence numbers are fixed literals tied to source positions so the diff can match
        /// frames between renders; the NotAuthorized branch starts at 160 so it never reuses
        /// numbers taken by the authorized content methods.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder) {
            builder.OpenComponent<PageTitle>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(2, "تحويل نقدي بين الفروع")));
            builder.CloseComponent();
            builder.AddMarkupContent(3, "\r\n\r\n");

            builder.OpenComponent<AuthorizeView>(4);
            builder.AddComponentParameter(5, "Policy", "InterBranchTransfer");
            // The authentication state is ignored; the method group is returned as the fragment,
            // so the authorized content depends only on this component's fields.
            builder.AddAttribute(6, "Authorized", (RenderFragment<AuthenticationState>)(state => BuildAuthorizedContent));
            builder.AddAttribute(160, "NotAuthorized", (RenderFragment<AuthenticationState>)(state => content => {
                content.OpenComponent<MudAlert>(161);
                content.AddComponentParameter(162, "Severity", Severity.Warning);
                content.AddAttribute(163, "ChildContent", (RenderFragment)(alert => alert.AddMarkupContent(164, "ليست لديك صلاحية التحويل بين الفروع.")));
                content.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildAuthorizedContent(RenderTreeBuilder builder) {
            builder.OpenComponent<PageHeader>(7);
            builder.AddComponentParameter(8, "Icon", HeaderIcon);
            builder.AddComponentParameter(9, "Title", "تحويل نقدي بين الفروع");
            builder.AddComponentParameter(10, "Description", "نقل مبلغ من خزينة فرعك إلى فرع آخر (قيد جاري بين الفروع)");
            builder.CloseComponent();

            // Early return leaves the header visible but renders no form until loading ends; after
            // a save, the reload runs with _loading already false, so the bar does not reappear.
            if (_loading) {
                builder.OpenComponent<MudProgressLinear>(11);
                builder.AddComponentParameter(12, "Indeterminate", true);
                builder.AddComponentParameter(13, "Color", Color.Primary);
                builder.CloseComponent();
                return;
            }

            builder.OpenComponent<MudPaper>(14);
            builder.AddComponentParameter(15, "Elevation", 2);
            builder.AddComponentParameter(16, "Class", "pa-4");
            builder.AddComponentParameter(17, "Style", "max-width:900px;");
            builder.AddAttribute(18, "ChildContent", (RenderFragment)(paper => {
                paper.OpenComponent<MudForm>(19);
                paper.AddAttribute(20, "ChildContent", (RenderFragment)BuildFormContent);
                // Added after the ChildContent attribute because a component's attributes must
                // come before its other frames; the callback stores the MudForm instance on each
                // render.
                paper.AddComponentReferenceCapture(159, form => _form = (MudForm)form);
                paper.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildFormContent(RenderTreeBuilder builder) {
            builder.OpenComponent<MudGrid>(21);
            builder.AddComponentParameter(22, "Spacing", 3);
            builder.AddAttribute(23, "ChildContent", (RenderFragment)BuildGridItems);
            builder.CloseComponent();
            builder.AddMarkupContent(148, "\r\n\r\n                    ");

            builder.OpenElement(149, "div");
            builder.AddAttribute(150, "class", "d-flex justify-end mt-4");
            builder.OpenComponent<MudButton>(151);
            builder.AddComponentParameter(152, "Variant", Variant.Filled);
            builder.AddComponentParameter(153, "Color", Color.Primary);
            // Disables the button while a save is in flight, so a second click cannot start
            // another CreateAsync until the first returns.
            builder.AddComponentParameter(154, "Disabled", _saving);
            builder.AddComponentParameter(155, "StartIcon", TransferIcon);
            // EventCallback bound to this component, so the page re-renders after SaveAsync
            // completes as well as at its awaits.
            builder.AddComponentParameter(156, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SaveAsync));
            builder.AddAttribute(157, "ChildContent", (RenderFragment)(button => button.AddContent(158, _saving ? "جارٍ التحويل..." : "تنفيذ التحويل")));
            builder.CloseComponent();
            builder.CloseElement();
        }

        private void BuildGridItems(RenderTreeBuilder builder) {
            // Suggested number
            builder.OpenComponent<MudItem>(24);
            builder.AddComponentParameter(25, "xs", 6);
            builder.AddComponentParameter(26, "sm", 3);
            builder.AddAttribute(27, "ChildContent", (RenderFragment)(item => {
                item.OpenComponent<FormField>(28);
                item.AddComponentParameter(29, "Label", "الرقم المقترح");
                item.AddAttribute(30, "ChildContent", (RenderFragment)(field => {
                    field.OpenComponent<MudNumericField<int>>(31);
                    // Shows the number taken from the preload's MaxNumber; it has no ValueChanged
                    // and is read-only, so the user cannot edit it.
                    field.AddComponentParameter(32, "Value", _model.Number);
                    field.AddComponentParameter(33, "ReadOnly", true);
                    field.AddComponentParameter(34, "Variant", Variant.Outlined);
                    field.AddComponentParameter(35, "Margin", Margin.Dense);
                    field.AddComponentParameter(36, "HideSpinButtons", true);
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(37, ItemSpacing);

            // Date
            builder.OpenComponent<MudItem>(38);
            builder.AddComponentParameter(39, "xs", 6);
            builder.AddComponentParameter(40, "sm", 3);
            builder.AddAttribute(41, "ChildContent", (RenderFragment)(item => {
                item.OpenComponent<FormField>(42);
                item.AddComponentParameter(43, "Label", "التاريخ");
                item.AddComponentParameter(44, "Required", true);
                item.AddAttribute(45, "ChildContent", (RenderFragment)(field => {
                    field.OpenComponent<MudDatePicker>(46);
                    field.AddComponentParameter(47, "Variant", Variant.Outlined);
                    field.AddComponentParameter(48, "Margin", Margin.Dense);
                    field.AddComponentParameter(49, "Date", _date);
                    // Manual two-way binding: Date feeds the picker and the callback writes back,
                    // after which the EventCallback triggers a re-render with the new value.
                    field.AddComponentParameter(50, "DateChanged", EventCallback.Factory.Create<DateTime?>(this, value => _date = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(51, ItemSpacing);

            // Source treasury
            builder.OpenComponent<MudItem>(52);
            builder.AddComponentParameter(53, "xs", 12);
            builder.AddComponentParameter(54, "sm", 6);
            builder.AddAttribute(55, "ChildContent", (RenderFragment)(item => {
                item.OpenComponent<FormField>(56);
                item.AddComponentParameter(57, "Label", "من خزينة (فرعك)");
                item.AddComponentParameter(58, "Required", true);
                item.AddAttribute(59, "ChildContent", (RenderFragment)(field => {
                    field.OpenComponent<MudSelect<Guid?>>(60);
                    field.AddComponentParameter(61, "Variant", Variant.Outlined);
                    field.AddComponentParameter(62, "Margin", Margin.Dense);
                    field.AddComponentParameter(63, "Dense", true);
                    field.AddComponentParameter(64, "Placeholder", "اختر الخزينة");
                    field.AddComponentParameter(65, "Value", _sourceAccountId);
                    field.AddComponentParameter(66, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => _sourceAccountId = value));
                    field.AddAttribute(67, "ChildContent", (RenderFragment)(select => {
                        // Each option shows the account name and balance formatted "N2" under the
                        // current culture, e.g. a balance of 1234.5 shows as "Main (1,234.50)"
                        // with an English culture.
                        foreach (var account in _preload.SourceAccounts) {
                            select.OpenComponent<MudSelectItem<Guid?>>(68);
                            // Cast to Guid? so the item's value type matches the MudSelect<Guid?>
                            // it belongs to.
                            select.AddComponentParameter(69, "Value", (Guid?)account.Id);
                            select.AddAttribute(70, "ChildContent", (RenderFragment)(option => {
                                option.AddContent(71, account.Name);
                                option.AddContent(72, " (");
                                option.AddContent(73, account.Balance.ToString("N2"));
                                option.AddContent(74, ")");
                            }));
                            select.CloseComponent();
                        }
                    }));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(75, ItemSpacing);

            // Target branch
            builder.OpenComponent<MudItem>(76);
            builder.AddComponentParameter(77, "xs", 12);
            builder.AddComponentParameter(78, "sm", 6);
            builder.AddAttribute(79, "ChildContent", (RenderFragment)(item => {
                item.OpenComponent<FormField>(80);
                item.AddComponentParameter(81, "Label", "إلى فرع");
                item.AddComponentParameter(82, "Required", true);
                item.AddAttribute(83, "ChildContent", (RenderFragment)(field => {
                    field.OpenComponent<MudSelect<Guid?>>(84);
                    field.AddComponentParameter(85, "Value", _targetDepartmentId);
                    // Routed to OnTargetDepartmentChanged instead of a plain assignment, because a
                    // branch change must clear the chosen account and reload the account list.
                    field.AddComponentParameter(86, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, OnTargetDepartmentChanged));
                    field.AddComponentParameter(87, "Variant", Variant.Outlined);
                    field.AddComponentParameter(88, "Margin", Margin.Dense);
                    field.AddComponentParameter(89, "Dense", true);
                    field.AddComponentParameter(90, "Placeholder", "اختر الفرع الهدف");
                    field.AddAttribute(91, "ChildContent", (RenderFragment)(select => {
                        // Each pair's Key is the branch id used as the value and its Value is the
                        // display text.
                        foreach (var department in _preload.AvailableTargetDepartments) {
                            select.OpenComponent<MudSelectItem<Guid?>>(92);
                            select.AddComponentParameter(93, "Value", (Guid?)department.Key);
                            select.AddAttribute(94, "ChildContent", (RenderFragment)(option => option.AddContent(95, department.Value)));
                            select.CloseComponent();
                        }
                    }));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(96, ItemSpacing);

            // Target account
            builder.OpenComponent<MudItem>(97);
            builder.AddComponentParameter(98, "xs", 12);
            builder.AddComponentParameter(99, "sm", 6);
            builder.AddAttribute(100, "ChildContent", (RenderFragment)(item => {
                item.OpenComponent<FormField>(101);
                item.AddComponentParameter(102, "Label", "إلى حساب (اختياري — الافتراضي الخزينة الرئيسية)");
                item.AddAttribute(103, "ChildContent", (RenderFragment)(field => {
                    field.OpenComponent<MudSelect<Guid?>>(104);
                    field.AddComponentParameter(105, "Variant", Variant.Outlined);
                    field.AddComponentParameter(106, "Margin", Margin.Dense);
                    field.AddComponentParameter(107, "Dense", true);
                    // Disabled until a branch is chosen because its options come from that
                    // branch's accounts.
                    field.AddComponentParameter(108, "Disabled", !_targetDepartmentId.HasValue);
                    // Clearing sets the value to null, which SaveAsync sends as TargetAccountId;
                    // the label and placeholder name the main treasury as the default for that
                    // case.
                    field.AddComponentParameter(109, "Clearable", true);
                    field.AddComponentParameter(110, "Placeholder", "الخزينة الرئيسية");
                    field.AddComponentParameter(111, "Value", _targetAccountId);
                    field.AddComponentParameter(112, "ValueChanged", EventCallback.Factory.Create<Guid?>(this, value => _targetAccountId = value));
                    field.AddAttribute(113, "ChildContent", (RenderFragment)(select => {
                        foreach (var account in _targetAccounts) {
                            select.OpenComponent<MudSelectItem<Guid?>>(114);
                            select.AddComponentParameter(115, "Value", (Guid?)account.Key);
                            select.AddAttribute(116, "ChildContent", (RenderFragment)(option => option.AddContent(117, account.Value)));
                            select.CloseComponent();
                        }
                    }));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(118, ItemSpacing);

            // Amount
            builder.OpenComponent<MudItem>(119);
            builder.AddComponentParameter(120, "xs", 6);
            builder.AddComponentParameter(121, "sm", 3);
            builder.AddAttribute(122, "ChildContent", (RenderFragment)(item => {
                item.OpenComponent<FormField>(123);
                item.AddComponentParameter(124, "Label", "المبلغ");
                item.AddComponentParameter(125, "Required", true);
                item.AddAttribute(126, "ChildContent", (RenderFragment)(field => {
                    field.OpenComponent<MudNumericField<decimal>>(127);
                    // The field does not accept negative values, but zero is still allowed here;
                    // SaveAsync rejects an amount of zero.
                    field.AddComponentParameter(128, "Min", 0m);
                    // Shows at most two decimals with no padding, e.g. 12.5 displays as "12.5" and
                    // 12 as "12".
                    field.AddComponentParameter(129, "Format", "0.##");
                    field.AddComponentParameter(130, "Variant", Variant.Outlined);
                    field.AddComponentParameter(131, "Margin", Margin.Dense);
                    field.AddComponentParameter(132, "HideSpinButtons", true);
                    field.AddComponentParameter(133, "Value", _value);
                    field.AddComponentParameter(134, "ValueChanged", EventCallback.Factory.Create<decimal>(this, value => _value = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(135, ItemSpacing);

            // Notes
            builder.OpenComponent<MudItem>(136);
            builder.AddComponentParameter(137, "xs", 12);
            builder.AddComponentParameter(138, "sm", 9);
            builder.AddAttribute(139, "ChildContent", (RenderFragment)(item => {
                item.OpenComponent<FormField>(140);
                item.AddComponentParameter(141, "Label", "ملاحظات");
                item.AddAttribute(142, "ChildContent", (RenderFragment)(field => {
                    field.OpenComponent<MudTextField<string>>(143);
                    field.AddComponentParameter(144, "Variant", Variant.Outlined);
                    field.AddComponentParameter(145, "Margin", Margin.Dense);
                    // Bound straight to the model rather than a separate field; a successful save
                    // resets it to null.
                    field.AddComponentParameter(146, "Value", _model.Note);
                    field.AddComponentParameter(147, "ValueChanged", EventCallback.Factory.Create<string>(this, value => _model.Note = value));
                    field.CloseComponent();
                }));
                item.CloseComponent();
            }));
            builder.CloseComponent();
        }

        /// <summary>
        /// Runs once on first load and again from SaveAsync after a successful transfer. A null
        /// Error falls back to a fixed message, and _loading is cleared in both branches so the
        /// form renders even when the preload failed.
        /// </summary>
        protected override async Task OnInitializedAsync() {
            var result = await Api.PreloadAsync();
            if (result.IsSuccess && result.Value is not null) {
                _preload = result.Value;
                // The suggested number is taken as-is from the preload, so each reload after a
                // save shows the server's current value.
                _model.Number = _preload.MaxNumber;
            }
            else {
                Snackbar.Add(result.Error ?? "تعذّر تحميل بيانات الشاشة", Severity.Error);
            }

            _loading = false;
        }

        /// <summary>
        /// Fields are reset before awaiting so the UI drops the old branch's account list and
        /// selection at once. After the await, the result is kept only if the branch is still the
        /// one requested: if the user picks branch A and then B, and A's reply arrives late, the
        /// check discards it. A failed fetch leaves the list empty with no message.
        /// </summary>
        private async Task OnTargetDepartmentChanged(Guid? deptId) {
            _targetDepartmentId = deptId;
            _targetAccountId = null;
            _targetAccounts = new List<KeyValueRef>();
            // Clearing the branch select yields null; the list stays empty and no request is made.
            if (deptId is null) {
                return;
            }

            var result = await Api.TargetAccountsAsync(deptId.Value);
            if (_targetDepartmentId == deptId && result.IsSuccess && result.Value is not null) {
                _targetAccounts = result.Value;
            }
        }

        /// <summary>
        /// Checks run in a fixed order (source treasury, target branch, amount); the first failure
        /// shows a warning and returns before anything is copied to the model or sent.
        /// </summary>
        private async Task SaveAsync() {
            if (_sourceAccountId is null) {
                Snackbar.Add("اختر خزينة المصدر", Severity.Warning);
                return;
            }

            if (_targetDepartmentId is null) {
                Snackbar.Add("اختر الفرع الهدف", Severity.Warning);
                return;
            }

            if (_value <= 0) {
                Snackbar.Add("أدخل مبلغ التحويل", Severity.Warning);
                return;
            }

            // A cleared date picker leaves _date null, so the current time is used instead.
            _model.Date = _date ?? DateTime.Now;
            _model.Value = _value;
            _model.SourceAccountId = _sourceAccountId.Value;
            _model.TargetDepartmentId = _targetDepartmentId.Value;
            _model.TargetAccountId = _targetAccountId;
            // Every request from this page sends Kind as 0.
            _model.Kind = 0;
            // Set before the await so the render at the await shows the disabled button and its
            // in-progress label while the request runs.
            _saving = true;

            var result = await Api.CreateAsync(_model);
            // Cleared as soon as the call returns, whatever the outcome, so the button is enabled
            // again for a retry after an error.
            _saving = false;
            if (result.IsSuccess) {
                Snackbar.Add("تم تنفيذ التحويل بين الفروع", Severity.Success);
                // Only the amount, target account and note are reset; the source treasury, target
                // branch, date and the fetched account list stay, so another transfer to the same
                // branch needs fewer changes.
                _value = 0;
                _targetAccountId = null;
                _model.Note = null;
                // Reloads the preload so source balances and the suggested number reflect the
                // transfer just made.
                await OnInitializedAsync();
            }
            else {
                // A failed save keeps all entered values so the user can correct them and submit
                // again; a null Error falls back to a fixed message.
                Snackbar.Add(result.Error ?? "تعذّر التحويل", Severity.Error);
            }
        }
    }
}

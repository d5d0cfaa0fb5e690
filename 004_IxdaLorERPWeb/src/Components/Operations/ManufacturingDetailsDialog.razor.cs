/*
 * Loads one manufacturing record by Id through the injected API when the dialog initializes, then
 * clears the loading flag. A failed result leaves the row null. DetailTable builds markup in code:
 * a caption when a detail list is empty, otherwise a dense striped table with item, unit and
 * quantity columns.
 */
#nullable disable
using Microsoft.AspNetCore.Components;
using MudBlazor;
using IxdaLor.ERP.Web.Infrastructure.Http;
using IxdaLor.ERP.Web.Services.Operations;

namespace IxdaLor.ERP.Web.Components.Operations
{
    public partial class ManufacturingDetailsDialog
    {
        [CascadingParameter] private IMudDialogInstance MudDialog { get; set; }
        [Parameter] public Guid Id { get; set; }

        /// <summary>
        /// Stays true until the fetch finishes, and is cleared whether the call succeeded or
        /// failed.
        /// </summary>
        private bool _loading = true;
        private ManufacturingRow _row;

        [Inject] private IManufacturingApi Api { get; set; }

        protected override async Task OnInitializedAsync()
        {
            var r = await Api.GetAsync(Id);
            // On failure the result's value is dropped, so a null _row marks a record that could
            // not be loaded.
            _row = r.IsSuccess ? r.Value : null;
            _loading = false;
        }

        private RenderFragment DetailTable(List<ManufacturingDetailRow> details) => builder =>
        {
            builder.OpenElement(0, "div");

            // Count is read without a null check, so callers must pass a non-null list.
            if (details.Count == 0)
            {
                builder.OpenComponent<MudText>(1);
                builder.AddAttribute(2, "Typo", Typo.caption);
                builder.AddAttribute(3, "Color", Color.Secondary);
                builder.AddAttribute(4, "Class", "px-1");
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(b => b.AddContent(0, "لا أسطر")));
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MudSimpleTable>(1);
                builder.AddAttribute(2, "Dense", true);
                builder.AddAttribute(3, "Striped", true);
                builder.AddAttribute(4, "Style", "overflow-x:auto;");
                // Sequence numbers restart at 0 here because each child fragment has its own
                // sequence space.
                builder.AddAttribute(5, "ChildContent", (RenderFragment)(b =>
                {
                    b.AddMarkupContent(0,
                        """
                        <thead><tr><th style="text-align:start;">الصنف</th><th style="text-align:start;">الوحدة</th><th style="text-align:start;">الكمية</th></tr></thead>
                        """);
                    b.OpenElement(1, "tbody");
                    // Every row reuses sequence numbers 2 to 8, and rows carry no keys.
                    foreach (var d in details)
                    {
                        b.OpenElement(2, "tr");
                        b.OpenElement(3, "td"); b.AddContent(4, d.ItemName); b.CloseElement();
                        b.OpenElement(5, "td"); b.AddContent(6, d.MeasureUnitName); b.CloseElement();
                        // Shows at most three decimals and drops trailing zeros, so 2.5000 shows
                        // as "2.5" and 3 as "3".
                        b.OpenElement(7, "td"); b.AddContent(8, d.Quantity.ToString("0.###")); b.CloseElement();
                        b.CloseElement();
                    }
                    b.CloseElement(); // tbody
                }));
                builder.CloseComponent();
            }

            // Closes the outer div in both branches.
            builder.CloseElement();
        };
    }
}

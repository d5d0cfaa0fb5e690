/*
 * Renders list and entry pages chosen by type at runtime. It checks that they load without an
 * error or a no-permission message, that two of them show the Api's first row, and that entry
 * pages saved empty show a warning and no success.
 */
using IxdaLor.ERP.Web.Components.Pages;

namespace IxdaLor.ERP.Web.Tests;

[Collection(ApiCollection.Name)]
public class ListPagesTests(ApiHost api) : PageTest(api)
{
    /// <summary>A page that lists what the Api holds loads it without an error toast.</summary>
    [Theory]
    [InlineData(typeof(AccountsTreePage))]
    [InlineData(typeof(VouchersPage))]
    [InlineData(typeof(TransferVouchersPage))]
    [InlineData(typeof(AccountTransfersPage))]
    [InlineData(typeof(InterBranchTransferPage))]
    [InlineData(typeof(FiscalYearsPage))]
    [InlineData(typeof(SupplierLedgerPage))]
    [InlineData(typeof(RecoveredSalesPage))]
    [InlineData(typeof(RecoveredPurchasesPage))]
    [InlineData(typeof(InventoryAdjustmentsPage))]
    [InlineData(typeof(FirstPeriodPage))]
    [InlineData(typeof(FirstPeriodCreatePage))]
    [InlineData(typeof(ManufacturingPage))]
    [InlineData(typeof(ManufacturingCreatePage))]
    [InlineData(typeof(ItemsIndex))]
    public async Task LoadsFromTheApi(Type page)
    {
        Page<Microsoft.AspNetCore.Components.Web.PageTitle>();
        // The page type is only known at runtime, so it is rendered through a render fragment that
        // opens a component of that type.
        var cut = Render(b => { b.OpenComponent(0, page); b.CloseComponent(); });
        // A fixed two-second wait gives the page's loads time to finish before any error toast is
        // looked for.
        await Task.Delay(2000);
        Assert.DoesNotContain("mud-alert-filled-error", Snacks.Markup);
        Assert.DoesNotContain("ليست لديك صلاحية", cut.Markup);
    }

    [Theory]
    [InlineData(typeof(AccountsTreePage), "api/AccountsTree", "name")]
    [InlineData(typeof(FiscalYearsPage), "api/FiscalYear", "code")]
    public async Task ShowsTheApisRows(Type page, string url, string field)
    {
        // The first row's field, read straight from the Api, must appear on the page.
        var first = (string)(await Api.GetAsync(url))[0]![field]!;
        Page<Microsoft.AspNetCore.Components.Web.PageTitle>();
        Render(b => { b.OpenComponent(0, page); b.CloseComponent(); }).Shows(first);
    }

    /// <summary>An entry page saved empty shows the check's warning and posts nothing.</summary>
    [Theory]
    [InlineData(typeof(FirstPeriodCreatePage), "حفظ")]
    [InlineData(typeof(ManufacturingCreatePage), "حفظ العملية")]
    [InlineData(typeof(InterBranchTransferPage), "تنفيذ التحويل")]
    public async Task EntryPagesRefuseAnEmptySave(Type page, string save)
    {
        Page<Microsoft.AspNetCore.Components.Web.PageTitle>();
        var cut = Render(b => { b.OpenComponent(0, page); b.CloseComponent(); });
        // The pause lets the page finish loading before the empty save is pressed.
        await Task.Delay(1500);
        cut.Press(save);
        // The check looks for the warning alert's class in the snack markup, and the absence of
        // the success class shows nothing was saved.
        Snacks.Shows("mud-alert-filled-warning");
        Assert.DoesNotContain("mud-alert-filled-success", Snacks.Markup);
    }
}

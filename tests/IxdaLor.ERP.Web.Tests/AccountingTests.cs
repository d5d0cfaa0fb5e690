/*
 * Drives the vouchers and account transfers pages against the shared API host through the PageTest
 * helpers for dialogs, popovers and snackbars. The API is used to pick accounts before a page is
 * driven and to confirm afterwards that the saved record exists.
 */
using IxdaLor.ERP.Web.Components.Pages;

namespace IxdaLor.ERP.Web.Tests;

[Collection(ApiCollection.Name)]
public class AccountingTests(ApiHost api) : PageTest(api)
{
    [Fact]
    public async Task VouchersPage_RefusesAVoucherWithoutAnAccountThenSavesAReceipt()
    {
        // The same type=2 is queried at the end to find the saved voucher.
        var preload = await Api.GetAsync("api/Voucher/preload?type=2");
        var payer = (string)preload["targetAccounts"]![0]!["name"]!;
        var treasury = (string)preload["paymentAccounts"]![0]!["name"]!;
        var cut = Page<VouchersPage>();
        cut.Press("سند قبض جديد");
        // Saving before an account is chosen must show the account warning.
        Dialogs.Press("حفظ");
        Snacks.Shows("اختر الحساب");
        Dialogs.Type("الحساب الدافع (المستلَم منه)", payer);
        Popovers.Choose(payer);
        Dialogs.Pick(Popovers, "طريقة الدفع / الخزينة", treasury);
        Dialogs.Type("قيمة السند", "125");
        Dialogs.Press("حفظ");
        Snacks.Shows("تم حفظ السند");
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        // Dates are filtered to today, where the new voucher is dated.
        Assert.Contains("125", await Api.TextAsync($"api/Voucher?type=2&StartDate={today}&EndDate={today}"));
    }

    [Fact]
    public async Task AccountTransfersPage_SavesATransferUnderTheNextNumber()
    {
        // The preload's maxNumber is the number the new transfer is expected to get.
        var next = (int)(await Api.GetAsync("api/AccountTransfer/preload"))["maxNumber"]!;
        var accounts = await Api.GetAsync("api/Account");
        // The first two accounts serve as debit and credit, and their value is what the inputs
        // search by.
        var (debit, credit) = ((string)accounts[0]!["value"]!, (string)accounts[1]!["value"]!);
        var cut = Page<AccountTransfersPage>();
        cut.Press("إضافة تحويل");
        Dialogs.Type("من حساب (مدين)", debit);
        Popovers.Choose(debit);
        Dialogs.Type("إلى حساب (دائن)", credit);
        Popovers.Choose(credit);
        Dialogs.Type("القيمة", "40");
        Dialogs.Press("حفظ");
        Snacks.Shows("تم إنشاء التحويل");
        cut.Shows(credit);
        var today = DateTime.Today.ToString("yyyy-MM-dd");
        // The saved transfer is found among today's transfers by the number read before saving.
        Assert.Contains((await Api.GetAsync($"api/AccountTransfer?StartDate={today}&EndDate={today}")).AsArray(), t => (int)t!["number"]! == next);
    }
}

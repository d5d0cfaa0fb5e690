/*
 * Covers branches, users, groups and company details. Most tests first save an empty dialog to see
 * the required-name message, then fill it in, save, and confirm the result both on the page and
 * through the Api.
 */
using IxdaLor.ERP.Web.Components.Pages;

namespace IxdaLor.ERP.Web.Tests;

[Collection(ApiCollection.Name)]
public class AdministrationTests(ApiHost api) : PageTest(api)
{
    [Fact]
    public async Task DepartmentsPage_AddsABranchAndKeepsItsNameWhenSavedUnchanged()
    {
        var cut = Page<DepartmentsPage>();
        cut.Press("إضافة فرع");
        Dialogs.Press("حفظ");
        Dialogs.Shows("الاسم مطلوب");
        var name = $"فرع {Guid.NewGuid():N}"[..12];
        Dialogs.Type("اسم الفرع", name);
        Dialogs.Press("حفظ");
        cut.Shows(name);
        // The branch's full JSON as the Api returns it is kept, so that after an unchanged edit
        // the test can show the record is still identical.
        var row = (await Api.GetAsync("api/Department")).AsArray().Single(d => ((string)d!["value"]!).Contains(name))!.ToJsonString();
        // The row's first button opens the edit dialog. The wait that follows confirms the dialog
        // has loaded the name before it is saved.
        cut.InvokeAsync(() => cut.FindAll("tr").First(r => r.TextContent.Contains(name)).QuerySelector("button")!.Click());
        Dialogs.WaitForAssertion(() => Assert.Contains(Dialogs.FindAll("input"), i => i.GetAttribute("value") == name), TimeSpan.FromSeconds(10));
        Dialogs.Press("حفظ");
        Snacks.Shows("تم التعديل");
        // The stored JSON must still appear verbatim in the department list, so saving without
        // changes must not alter the name.
        Assert.Contains(row, (await Api.GetAsync("api/Department")).ToJsonString());
    }

    [Fact]
    public async Task UsersPage_SuggestsTheNextNumberAndAddsAUser()
    {
        // The next free number is read before the page opens, and the add dialog is expected to
        // propose it.
        var next = (int)(await Api.GetAsync("api/User/preload"))["maxNumber"]!;
        var cut = Page<UsersPage>();
        cut.Press("إضافة مستخدم");
        Dialogs.Shows("الرقم");
        Dialogs.WaitForAssertion(() => Assert.Contains(Dialogs.FindAll("input"), i => i.GetAttribute("value") == next.ToString()), TimeSpan.FromSeconds(10));
        Dialogs.Press("حفظ");
        Dialogs.Shows("الاسم مطلوب");
        var name = $"user{Guid.NewGuid():N}"[..12];
        Dialogs.Type("اسم المستخدم", name);
        Dialogs.Type("كلمة المرور", "Pass-5678");
        // The group and the branch are each the first entry from the user preload, picked by
        // display value.
        Dialogs.Pick(Popovers, "المجموعة (الصلاحيات)", (string)(await Api.GetAsync("api/User/preload"))["groups"]![0]!["value"]!);
        Dialogs.Pick(Popovers, "الفرع", (string)(await Api.GetAsync("api/User/preload"))["departments"]![0]!["value"]!);
        Dialogs.Press("حفظ");
        cut.Shows(name);
        Assert.Contains(name, await Api.TextAsync("api/User"));
    }

    [Fact]
    public async Task GroupsPage_AddsAGroupWithAPermission()
    {
        var cut = Page<GroupsPage>();
        cut.Press("إضافة مجموعة");
        Dialogs.Press("حفظ");
        Dialogs.Shows("الاسم مطلوب");
        var name = $"group{Guid.NewGuid():N}"[..12];
        Dialogs.Type("اسم المجموعة", name);
        // Ticking the first checkbox in the dialog gives the group one permission.
        Dialogs.InvokeAsync(() => Dialogs.Find(".mud-checkbox input").Change(true));
        Dialogs.Press("حفظ");
        cut.Shows(name);
        Assert.Contains(name, await Api.TextAsync("api/Group"));
    }

    [Fact]
    public async Task CompanyInfoPage_SavesTheCompanyDetails()
    {
        var cut = Page<CompanyInfoPage>();
        cut.Shows("اسم المنشأة");
        var name = $"منشأة {Guid.NewGuid():N}"[..14];
        cut.Type("اسم المنشأة", name);
        cut.Type("الهاتف", "0912345678");
        cut.Press("حفظ");
        // The company info is polled through the Api until the new name shows up, or 10 seconds
        // pass.
        cut.WaitForAssertion(async () => Assert.Contains(name, await Api.TextAsync("api/client/v1/CompanyInfo/Load")), TimeSpan.FromSeconds(10));
    }
}

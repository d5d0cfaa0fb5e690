/*
 * Drives the Api's administration routes over HTTP as the seeded user and checks what they answer.
 * It covers users, permission groups, branches, settings by scope, protected settings, help
 * videos, company details, and fiscal years with their closing entries. AdminCalls reads the
 * key/value lists the routes return and the permission claims inside a JWT. Every
 * AdministrationTests test starts from AdminAsync, which also finds the key of the branch numbered
 * 01. FiscalYearTests takes its own ApiFactory fixture, and so its own database, because closing
 * the open year refuses every later entry dated in it.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// Reading the lists the administration and reference jobs answer with (key/value pairs) and the
/// permissions a token grants.
/// </summary>
internal static class AdminCalls
{
    /// <summary>
    /// Awaits the call through Books.OkAsync and reads the result as a JSON array. AsArray throws
    /// on any other node, which fails the test.
    /// </summary>
    public static async Task<JsonArray> ListAsync(Task<HttpResponseMessage> call) => (await Books.OkAsync(call)).AsArray();

    /// <summary>
    /// Keeps each pair's "value" text in list order, so assertions can look for names without
    /// caring about keys.
    /// </summary>
    public static string[] Values(JsonArray pairs) => pairs.Select(pair => (string)pair!["value"]!).ToArray();

    /// <summary>
    /// Returns the key of the first pair whose value matches exactly. First throws when nothing
    /// matches, so a missing entry fails the test instead of giving null. Branch values are
    /// labelled "number - name", as in "0101 - ..." later on.
    /// </summary>
    public static string KeyOf(JsonArray pairs, string value) => (string)pairs.First(pair => (string)pair!["value"]! == value)!["key"]!;

    /// <summary>
    /// Reads the token without validating it and keeps only "permission" claims, sorted. Sorting
    /// lets a fixed array be compared whatever order the token lists them in, so { "ViewUser",
    /// "AddGroup" } comes out as ["AddGroup", "ViewUser"].
    /// </summary>
    public static string[] Permissions(string token)
        => new JwtSecurityTokenHandler().ReadJwtToken(token).Claims.Where(c => c.Type == "permission").Select(c => c.Value).Order().ToArray();
}

/// <summary>
/// Users, permission groups, branches, settings and the company's details, run as the seeded user.
/// </summary>
public class AdministrationTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// The token comes from the factory's shared sign-in. The branch key found here is the
    /// DepartmentId that user creation requires.
    /// </summary>
    private async Task<(HttpClient Client, string MainBranch)> AdminAsync()
    {
        var client = await api.SignedInClientAsync();
        var branches = await AdminCalls.ListAsync(client.GetAsync("api/Department"));
        return (client, AdminCalls.KeyOf(branches, "01 - الادارة الرئيسية"));
    }

    [Fact]
    public async Task User_is_created_with_its_group_and_branch_then_read_updated_and_deleted()
    {
        var (client, branch) = await AdminAsync();
        // The group must exist first because a user's GroupId has to name a known group. A random
        // one is refused with GroupNotFound in the next test.
        var group = await Books.OkAsync(client.PostAsJsonAsync("api/Group", new { Name = "أمناء الصندوق", PermissionNames = new[] { "ViewUser" } }));
        // Preload's maxNumber becomes the new user's number. Once that number is taken, the later
        // preload expects it to be one higher, so it is the next free number.
        var number = (int)(await Books.OkAsync(client.GetAsync("api/User/preload")))["maxNumber"]!;

        // The reply resolves the group and branch names. The department name comes back without
        // the "01 - " label prefix.
        var created = await Books.OkAsync(client.PostAsJsonAsync("api/User",
            new { Name = "سالم", Number = number, Password = "Salem-123", GroupId = group["id"], DepartmentId = branch }));
        var id = (string)created["id"]!;
        Assert.Equal("أمناء الصندوق", (string)created["groupName"]!);
        Assert.Equal("الادارة الرئيسية", (string)created["departmentName"]!);

        var preload = await Books.OkAsync(client.GetAsync("api/User/preload"));
        Assert.Equal(number + 1, (int)preload["maxNumber"]!);
        Assert.Contains("أمناء الصندوق", AdminCalls.Values(preload["groups"]!.AsArray()));
        Assert.Contains(preload["users"]!.AsArray(), user => (string)user!["id"]! == id);

        // The update moves the number to number + 5 and sends an empty Password; only the name and
        // number are read back afterwards.
        await Books.OkAsync(client.PutAsJsonAsync($"api/User/{id}",
            new { Name = "سالم علي", Number = number + 5, Password = "", GroupId = group["id"], DepartmentId = branch }));
        var read = await Books.OkAsync(client.GetAsync($"api/User/{id}"));
        Assert.Equal(("سالم علي", number + 5), ((string)read["name"]!, (int)read["number"]!));
        Assert.Contains("سالم علي", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/User"))));

        // After deletion the user leaves the list, and reading it by id is refused with
        // UserNotFound.
        await Books.OkAsync(client.DeleteAsync($"api/User/{id}"));
        Assert.DoesNotContain("سالم علي", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/User"))));
        Assert.Equal(Messages.UserNotFound, await Books.RefusedAsync(client.GetAsync($"api/User/{id}")));
    }

    [Fact]
    public async Task User_and_group_mistakes_are_refused_with_the_programs_messages()
    {
        var (client, branch) = await AdminAsync();
        var groups = await AdminCalls.ListAsync(client.GetAsync("api/Group"));
        // The seeded system group and the seeded user are found by name, because the refusals
        // below target them.
        var systemGroup = AdminCalls.KeyOf(groups, "مجموعة النظام");
        var systemUser = AdminCalls.KeyOf(await AdminCalls.ListAsync(client.GetAsync("api/User")), ApiFactory.UserName);

        // A duplicate user name is refused with this literal text rather than a Messages constant.
        Assert.Equal("اسم المستخدم موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/User",
            new { Name = ApiFactory.UserName, Number = 90, Password = "Pass-999", GroupId = systemGroup, DepartmentId = branch })));
        // A freshly generated Guid matches no stored group.
        Assert.Equal(Messages.GroupNotFound, await Books.RefusedAsync(client.PostAsJsonAsync("api/User",
            new { Name = "خالد", Number = 91, Password = "Pass-999", GroupId = Guid.NewGuid(), DepartmentId = branch })));
        Assert.Equal(Messages.CannotRemoveSystemUser, await Books.RefusedAsync(client.DeleteAsync($"api/User/{systemUser}")));

        Assert.Equal("اسم المجموعة موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/Group", new { Name = "مجموعة النظام", PermissionNames = Array.Empty<string>() })));
        // The system group can be neither renamed nor deleted; both attempts give the same
        // message.
        Assert.Equal(Messages.CannotMakeProccessOnSystemGroup, await Books.RefusedAsync(
            client.PutAsJsonAsync($"api/Group/{systemGroup}", new { Name = "مجموعة أخرى", PermissionNames = Array.Empty<string>() })));
        Assert.Equal(Messages.CannotMakeProccessOnSystemGroup, await Books.RefusedAsync(client.DeleteAsync($"api/Group/{systemGroup}")));
        var group = await Books.OkAsync(client.PostAsJsonAsync("api/Group", new { Name = "المندوبون", PermissionNames = Array.Empty<string>() }));
        // Creating a user in the new group is what makes the following delete refuse with
        // GroupHasUsers.
        await Books.OkAsync(client.PostAsJsonAsync("api/User", new { Name = "مندوب", Number = 92, Password = "Pass-999", GroupId = group["id"], DepartmentId = branch }));
        Assert.Equal(Messages.GroupHasUsers, await Books.RefusedAsync(client.DeleteAsync($"api/Group/{group["id"]}")));
    }

    [Fact]
    public async Task Group_permissions_are_stored_and_granted_at_the_next_login_and_a_missing_one_is_refused()
    {
        var (client, branch) = await AdminAsync();
        // The unknown "NoSuchPermission" is dropped when the group is stored, so only "ViewUser"
        // comes back.
        var group = await Books.OkAsync(client.PostAsJsonAsync("api/Group", new { Name = "المراجعون", PermissionNames = new[] { "ViewUser", "NoSuchPermission" } }));
        var groupId = (string)group["id"]!;
        Assert.Equal(new[] { "ViewUser" }, group["permissionNames"]!.AsArray().Select(p => (string)p!));
        await Books.OkAsync(client.PostAsJsonAsync("api/User",
            new { Name = "مراجع", Number = 70, Password = "Review-123", GroupId = groupId, DepartmentId = branch }));

        // A separate client keeps the administrator's token untouched while the new user signs in.
        var reviewer = api.CreateClient();
        var login = (await ApiFactory.LoginAsync(reviewer, "مراجع", "Review-123"))["model"]!;
        // A newly created user must change its password, like the seeded one. The token issued by
        // change-password is the one checked for permissions.
        Assert.True((bool)login["mustChangePassword"]!);
        ApiFactory.Authorize(reviewer, (string)login["token"]!);
        var token = (string)(await ApiFactory.ChangePasswordAsync(reviewer, "Review-123", "Review-456"))["model"]!;
        Assert.Equal(new[] { "ViewUser" }, AdminCalls.Permissions(token));
        ApiFactory.Authorize(reviewer, token);
        // ViewUser lets the user list be read, but without AddGroup creating a group is refused
        // with DontHavePermission.
        await AdminCalls.ListAsync(reviewer.GetAsync("api/User"));
        Assert.Equal(Messages.DontHavePermission, await Books.RefusedAsync(
            reviewer.PostAsJsonAsync("api/Group", new { Name = "مجموعة المراجع", PermissionNames = Array.Empty<string>() })));

        // The group gets AddGroup added. The stored names are sorted before comparison because
        // their order is not fixed.
        await Books.OkAsync(client.PutAsJsonAsync($"api/Group/{groupId}", new { Name = "المراجعون", PermissionNames = new[] { "ViewUser", "AddGroup" } }));
        Assert.Equal(new[] { "AddGroup", "ViewUser" }, (await Books.OkAsync(client.GetAsync($"api/Group/{groupId}")))["permissionNames"]!.AsArray().Select(p => (string)p!).Order());
        // The token issued before the change keeps its old claims, because permissions are fixed
        // when a token is issued. Only the fresh login below picks up AddGroup.
        Assert.Equal(new[] { "ViewUser" }, AdminCalls.Permissions(token));

        token = (string)(await ApiFactory.LoginAsync(reviewer, "مراجع", "Review-456"))["model"]!["token"]!;
        Assert.Equal(new[] { "AddGroup", "ViewUser" }, AdminCalls.Permissions(token));
        ApiFactory.Authorize(reviewer, token);
        var made = await Books.OkAsync(reviewer.PostAsJsonAsync("api/Group", new { Name = "مجموعة المراجع", PermissionNames = Array.Empty<string>() }));

        await Books.OkAsync(client.DeleteAsync($"api/Group/{made["id"]}"));
        Assert.DoesNotContain("مجموعة المراجع", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/Group"))));
        Assert.Equal(Messages.GroupNotFound, await Books.RefusedAsync(client.GetAsync($"api/Group/{made["id"]}")));
    }

    [Fact]
    public async Task New_branch_gets_its_inventory_treasury_and_cash_customer_and_is_renamed()
    {
        var (client, _) = await AdminAsync();
        // With ParentNumber "01" and no NumberSuffix, the branch is numbered 0101 at level 2: the
        // parent's number plus "01", one level down. The three Create flags ask for the defaults
        // checked below.
        var branch = await Books.OkAsync(client.PostAsJsonAsync("api/Department", new
        {
            Name = "فرع بنغازي", IsMain = false, ParentNumber = "01", CreateInventory = true, CreateTreasury = true, CreateCashCustomer = true
        }));
        var id = (string)branch["id"]!;
        Assert.Equal(("0101", 2), ((string)branch["number"]!, (int)branch["level"]!));

        // switch-branch answers with a token scoped to the new branch. A fresh client carries it,
        // so the admin client stays in the main branch.
        var inBranch = ApiFactory.Authorize(api.CreateClient(), (string)(await Books.OkAsync(
            client.PostAsJsonAsync("api/Auth/switch-branch", new { BranchId = id })))["token"]!);
        // The default inventory's name ends with " - " and the branch number. The treasury keeps
        // the plain MainTreasury title, and the cash customer gets number 1 in the new branch.
        Assert.Equal(new[] { Titles.DefaultInventory + " - 0101" }, (await AdminCalls.ListAsync(inBranch.GetAsync("api/Inventory"))).Select(i => (string)i!["name"]!));
        Assert.Equal(new[] { Titles.MainTreasury }, (await AdminCalls.ListAsync(inBranch.GetAsync("api/Treasury"))).Select(t => (string)t!["name"]!));
        // With isCompletedData=false the reply wraps the list under "customers" rather than
        // returning a bare array.
        var customers = (await Books.OkAsync(inBranch.GetAsync("api/Customer?isCompletedData=false")))["customers"]!.AsArray();
        Assert.Equal(new[] { (Titles.CashCustomer, 1) }, customers.Select(c => ((string)c!["name"]!, (int)c["number"]!)));

        // After a rename, the branch list shows the label as "number - new name".
        await Books.OkAsync(client.PutAsJsonAsync($"api/Department/{id}", new { Name = "فرع بنغازي الجديد", IsMain = false, ParentNumber = "01" }));
        Assert.Equal("فرع بنغازي الجديد", (string)(await Books.OkAsync(client.GetAsync($"api/Department/{id}")))["name"]!);
        Assert.Contains("0101 - فرع بنغازي الجديد", AdminCalls.Values(await AdminCalls.ListAsync(client.GetAsync("api/Department"))));
    }

    [Fact]
    public async Task Branch_without_defaults_gets_none_and_branch_mistakes_are_refused()
    {
        var (client, _) = await AdminAsync();
        // NumberSuffix "07" sets the last two digits, giving 0107 instead of the next free number.
        // With no Create flags, no inventory or treasury is made.
        var bare = await Books.OkAsync(client.PostAsJsonAsync("api/Department", new { Name = "فرع سبها", IsMain = false, ParentNumber = "01", NumberSuffix = "07" }));
        Assert.Equal("0107", (string)bare["number"]!);
        var inBranch = ApiFactory.Authorize(api.CreateClient(), (string)(await Books.OkAsync(
            client.PostAsJsonAsync("api/Auth/switch-branch", new { BranchId = bare["id"] })))["token"]!);
        Assert.Empty(await AdminCalls.ListAsync(inBranch.GetAsync("api/Inventory")));
        Assert.Empty(await AdminCalls.ListAsync(inBranch.GetAsync("api/Treasury")));

        // The duplicate name, a second main branch, an unknown parent number "99" and an empty
        // name are each refused with their own message.
        Assert.Equal(Messages.DepartmentNameAlreadyExists, await Books.RefusedAsync(
            client.PostAsJsonAsync("api/Department", new { Name = "فرع سبها", IsMain = false, ParentNumber = "01" })));
        Assert.Equal(Messages.MainDepartmentAlreadyExists, await Books.RefusedAsync(
            client.PostAsJsonAsync("api/Department", new { Name = "إدارة ثانية", IsMain = true, ParentNumber = "" })));
        Assert.Equal(Messages.DepartmentNotFound, await Books.RefusedAsync(
            client.PostAsJsonAsync("api/Department", new { Name = "فرع مصراتة", IsMain = false, ParentNumber = "99" })));
        Assert.Equal("اسم الفرع مطلوب", await Books.RefusedAsync(client.PostAsJsonAsync("api/Department", new { Name = "", IsMain = false, ParentNumber = "01" })));
        // Every branch gets the default payment method's account, so none is ever empty of accounts.
        Assert.Equal(Messages.DepartmentHasItem, await Books.RefusedAsync(client.DeleteAsync($"api/Department/{bare["id"]}")));
    }

    [Fact]
    public async Task Settings_are_read_by_scope_set_and_deleted_back_to_the_default()
    {
        var (client, branch) = await AdminAsync();
        // The host's ISettingsService reads the same store the Setting routes write, so the
        // effective value can be checked directly. With nothing stored, Get returns the default
        // passed in, 7.
        var settings = api.Services.GetRequiredService<ISettingsService>();
        Assert.Equal(7, settings.Get("DateGuard.BackdateWindowDays", 7));

        // Scope 0 holds the company-wide value; Scope 1 with a ScopeId holds the branch's value.
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "DateGuard.BackdateWindowDays", Value = "30", Scope = 0 }));
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "DateGuard.BackdateWindowDays", Value = "3", Scope = 1, ScopeId = branch }));
        Assert.Equal("30", (string)(await Books.OkAsync(client.GetAsync("api/Setting?scope=0")))["DateGuard.BackdateWindowDays"]!);
        // The branch read returns only the branch's own key, "3", as the whole object. It does not
        // merge in the scope-0 value.
        Assert.Equal("""{"DateGuard.BackdateWindowDays":"3"}""", (await Books.OkAsync(client.GetAsync($"api/Setting?scope=1&scopeId={branch}"))).ToJsonString());
        // Get without scope arguments returns the scope-0 value 30, not the branch's 3.
        Assert.Equal(30, settings.Get("DateGuard.BackdateWindowDays", 7));

        // Deleting the scope-0 value removes it from that read, and Get falls back to 7. The
        // branch's 3 stays readable under SettingScope.Department, which matches Scope 1 on the
        // route.
        await Books.OkAsync(client.DeleteAsync("api/Setting?key=DateGuard.BackdateWindowDays&scope=0"));
        Assert.Null((await Books.OkAsync(client.GetAsync("api/Setting?scope=0")))["DateGuard.BackdateWindowDays"]);
        Assert.Equal(7, settings.Get("DateGuard.BackdateWindowDays", 7));
        Assert.Equal(3, settings.Get("DateGuard.BackdateWindowDays", 7, SettingScope.Department, Guid.Parse(branch)));

        // A key of only whitespace is refused, so keys are checked after trimming, not just for
        // emptiness.
        Assert.Equal("مفتاح الإعداد مطلوب", await Books.RefusedAsync(
            client.PutAsJsonAsync("api/Setting", new { Key = " ", Value = "1", Scope = 0 })));
    }

    [Fact]
    public async Task Protected_setting_is_stored_encrypted_shown_masked_and_kept_when_the_mask_comes_back()
    {
        var (client, _) = await AdminAsync();
        // This key's value is stored protected, as the checks below show.
        const string key = "Email.SmtpPassword.Protected";

        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = key, Value = "smtp-secret", Scope = 0 }));
        // Reads show Setting.ProtectedMask in place of the value.
        Assert.Equal(Setting.ProtectedMask, (string)(await Books.OkAsync(client.GetAsync("api/Setting?scope=0")))[key]!);
        // Sending the mask back as the value leaves the stored secret as it was, so resending what
        // a read showed does not overwrite it.
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = key, Value = Setting.ProtectedMask, Scope = 0 }));

        // GetAllAsync gives the stored, still-protected text, which differs from the input.
        // ISecretProtector.Unprotect turns it back into the original.
        var stored = (await api.Services.GetRequiredService<ISettingsService>().GetAllAsync())[key];
        Assert.NotEqual("smtp-secret", stored);
        Assert.Equal("smtp-secret", api.Services.GetRequiredService<ISecretProtector>().Unprotect(stored));
    }

    [Fact]
    public async Task Help_videos_are_filtered_and_shown_by_screen_for_the_companys_activity_domain()
    {
        var (client, _) = await AdminAsync();
        // Posts one video and returns its id. Category and Domain are sent as plain numbers.
        async Task<string> Video(string screen, string title, int category, int domain) => (string)(await Books.OkAsync(client.PostAsJsonAsync("api/HelpVideo",
            new { ScreenKey = screen, Title = title, FileName = title + ".mp4", Category = category, Domain = domain })))["id"]!;
        // Three Vouchers videos are created: add (category 1, domain 0), pharmacy (category 0,
        // domain 1) and cleaning (category 0, domain 2). The filter route returns all three
        // whatever their domain.
        var (add, pharmacy, cleaning) = (await Video("Vouchers", "إضافة سند", 1, 0), await Video("Vouchers", "عرض الأدوية", 0, 1), await Video("Vouchers", "عرض المنظفات", 0, 2));
        await Video("Items", "إضافة صنف", 1, 0);
        Assert.Equal(3, (await AdminCalls.ListAsync(client.GetAsync("api/HelpVideo/filter?ScreenKey=Vouchers"))).Count);

        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "ActivityDomain", Value = "1", Scope = 0 }));
        // With ActivityDomain 1, the screen route returns the domain-1 video, then the domain-0
        // one, and leaves out domain 2.
        Assert.Equal(new[] { pharmacy, add }, (await AdminCalls.ListAsync(client.GetAsync("api/HelpVideo/screen/Vouchers"))).Select(v => (string)v!["id"]!));

        // The update moves "add" to the Items screen, so it no longer shows under Vouchers.
        await Books.OkAsync(client.PutAsJsonAsync($"api/HelpVideo/{add}", new { ScreenKey = "Items", Title = "إضافة سند قبض", FileName = "add.mp4", Category = 1 }));
        Assert.Equal("إضافة سند قبض", (string)(await Books.OkAsync(client.GetAsync($"api/HelpVideo/{add}")))["title"]!);
        await Books.OkAsync(client.DeleteAsync($"api/HelpVideo/{pharmacy}"));
        // Deleting records a Deleted event for the HelpVideo aggregate. Its payload is a JSON
        // string holding the id at data.id, and it is listed first under "items".
        var deleted = (await Books.OkAsync(client.GetAsync("api/EventStore/browse?aggregateType=HelpVideo&eventType=Deleted")))["items"]![0]!;
        Assert.Equal(pharmacy, (string)JsonNode.Parse((string)deleted["payload"]!)!["data"]!["id"]!);
        // Under domain 1, Vouchers is now empty: "add" was moved and "pharmacy" was deleted.
        Assert.Empty(await AdminCalls.ListAsync(client.GetAsync("api/HelpVideo/screen/Vouchers")));
        Assert.Equal(Messages.HelpVideoNotFound, await Books.RefusedAsync(client.GetAsync($"api/HelpVideo/{pharmacy}")));
        // Setting ActivityDomain back to 0 makes the screen route return the domain-2 video that
        // was hidden under domain 1.
        await Books.OkAsync(client.PutAsJsonAsync("api/Setting", new { Key = "ActivityDomain", Value = "0", Scope = 0 }));
        Assert.Equal(new[] { cleaning }, (await AdminCalls.ListAsync(client.GetAsync("api/HelpVideo/screen/Vouchers"))).Select(v => (string)v!["id"]!));
    }

    [Fact]
    public async Task Company_info_is_saved_and_loaded_back()
    {
        var (client, _) = await AdminAsync();
        var info = new { Name = "شركة الأمل", CompanyNote = "تجارة عامة", Phone = "0912345678", Email = "info@amal.ly", Image = "", Address = "طرابلس" };

        // Save and Load sit under api/client/v1. Image is sent empty and is not compared when the
        // details are read back.
        await Books.OkAsync(client.PostAsJsonAsync("api/client/v1/CompanyInfo/Save", info));

        var loaded = await Books.OkAsync(client.GetAsync("api/client/v1/CompanyInfo/Load"));
        Assert.Equal((info.Name, info.CompanyNote, info.Phone, info.Email, info.Address),
            ((string)loaded["name"]!, (string)loaded["companyNote"]!, (string)loaded["phone"]!, (string)loaded["email"]!, (string)loaded["address"]!));
    }
}

/// <summary>
/// Fiscal years on a database of their own: closing the current year refuses every later entry in it.
/// </summary>
public class FiscalYearTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    [Fact]
    public async Task Fiscal_year_is_created_listed_read_and_closed_once()
    {
        var client = await api.SignedInClientAsync();
        // A past year, N − 3 when the current year is N, runs from 1 January to 31 December. This
        // test closes it before ending, so the other test still finds a single open year.
        var code = $"FY{DateTime.Now.Year - 3}";
        var created = await Books.OkAsync(client.PostAsJsonAsync("api/FiscalYear",
            new { Code = code, StartDate = new DateTime(DateTime.Now.Year - 3, 1, 1), EndDate = new DateTime(DateTime.Now.Year - 3, 12, 31) }));
        // Creating a year answers with a key/value pair: the id as key and the code as value.
        var id = (string)created["key"]!;
        Assert.Equal(code, (string)created["value"]!);
        Assert.Contains(await AdminCalls.ListAsync(client.GetAsync("api/FiscalYear")), year => (string)year!["code"]! == code);
        var read = await Books.OkAsync(client.GetAsync($"api/FiscalYear/{id}"));
        // An open year has status 1 and no closedAt. Closing sets status 2 and a closedAt.
        Assert.Equal((1, null), ((int)read["status"]!, (DateTime?)read["closedAt"]));

        await Books.OkAsync(client.PostAsync($"api/FiscalYear/{id}/close", null));
        read = await Books.OkAsync(client.GetAsync($"api/FiscalYear/{id}"));
        Assert.Equal(2, (int)read["status"]!);
        Assert.NotNull((DateTime?)read["closedAt"]);

        // A second close is refused with an English message. A repeated code is refused even when
        // the dates differ.
        Assert.Equal("FiscalYear already closed.", await Books.RefusedAsync(client.PostAsync($"api/FiscalYear/{id}/close", null)));
        Assert.Equal("رمز السنة المالية موجود مسبقاً", await Books.RefusedAsync(client.PostAsJsonAsync("api/FiscalYear",
            new { Code = code, StartDate = new DateTime(2001, 1, 1), EndDate = new DateTime(2001, 12, 31) })));
    }

    [Fact]
    public async Task Closing_the_year_zeroes_revenues_and_expenses_into_profit_then_capital_and_refuses_later_entries()
    {
        var client = await api.SignedInClientAsync();
        // Creating the expense also creates an account of the same name, which Account finds in
        // the account list by name.
        await Books.OkAsync(client.PostAsJsonAsync("api/Expense", new { Name = "كهرباء", Classification = 1 }));
        var accounts = await AdminCalls.ListAsync(client.GetAsync("api/Account"));
        string Account(string name) => AdminCalls.KeyOf(accounts, name);
        var user = (string)(await AdminCalls.ListAsync(client.GetAsync("api/User")))[0]!["key"]!;
        var branch = AdminCalls.KeyOf(await AdminCalls.ListAsync(client.GetAsync("api/Department")), "01 - الادارة الرئيسية");
        // Posts a transfer dated now between two accounts found by name. The number keeps each
        // transfer distinct.
        Task<HttpResponseMessage> Transfer(int number, decimal value, string debit, string credit) => client.PostAsJsonAsync("api/AccountTransfer",
            new { Number = number, Date = DateTime.Now, Value = value, Note = "", DebitAccountId = Account(debit), CreditAccountId = Account(credit), UserId = user });
        // The expense is debited 150 from the treasury and sales are credited 400 into it, so the
        // net result is 400 − 150 = 250.
        await Books.OkAsync(Transfer(1, 150m, "كهرباء", "الخزينة الرئيسية"));
        await Books.OkAsync(Transfer(2, 400m, "الخزينة الرئيسية", "مبيعات"));

        // Single throws unless exactly one year is open. That open year holds today's date, which
        // is what makes the last transfer refused.
        var year = (await AdminCalls.ListAsync(client.GetAsync("api/FiscalYear"))).Single(y => (int)y!["status"]! == 1)!;
        await Books.OkAsync(client.PostAsync($"api/FiscalYear/{year["id"]}/close", null));

        // Sums debits and credits of the account's ledger lines for the year in the main branch.
        // It leaves out lines carrying the transfer note, so only the closing entries remain.
        async Task<(decimal Debit, decimal Credit)> Closing(string name)
        {
            var ledger = await Books.OkAsync(client.GetAsync(
                $"api/Account/{Account(name)}/ledger?startDate={year["startDate"]}&endDate={year["endDate"]}&departmentId={branch}"));
            var lines = ledger["entries"]!.AsArray().Where(e => (string)e!["note"]! != "سند تحويل بين حسابين").ToArray();
            return (lines.Sum(e => (decimal)e!["debtor"]!), lines.Sum(e => (decimal)e!["creditor"]!));
        }
        Assert.Equal((0m, 150m), await Closing("كهرباء"));
        Assert.Equal((400m, 0m), await Closing("مبيعات"));
        // Profit takes the net 250 as credit and passes the same 250 as debit to capital, ending
        // at zero. The treasury, a balance account, gets no closing entry.
        Assert.Equal((250m, 250m), await Closing("الربح"));
        Assert.Equal((0m, 250m), await Closing("راسمال"));
        Assert.Equal((0m, 0m), await Closing("الخزينة الرئيسية"));

        // A transfer dated today is refused with DateInClosedFiscalYear, formatted with today's
        // date as dd/MM/yyyy.
        Assert.Equal(string.Format(Messages.DateInClosedFiscalYear, DateTime.Now.ToString("dd/MM/yyyy")), await Books.RefusedAsync(Transfer(3, 10m, "كهرباء", "الخزينة الرئيسية")));
    }
}

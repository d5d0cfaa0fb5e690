/*
 * Exercises sign-in and sessions through the Web's pages and services. FirstSignInTests takes its
 * own ApiHost as a class fixture and follows the seeded user through a refused empty login, the
 * forced password change and the forgotten-password prompt. SessionTests shares the collection
 * host and plants tokens directly in TokenStore to test silent renewal with an expired token, the
 * return to login without a refresh token, logout revoking the refresh token, and a menu limited
 * to one permission.
 */
using System.Buffers.Text;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Api.Tests;
using IxdaLor.ERP.Web.Components.Layout;
using IxdaLor.ERP.Web.Components.Pages;
using IxdaLor.ERP.Web.Contracts.Admin;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Services.Admin;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

namespace IxdaLor.ERP.Web.Tests;

/// <summary>The seeded user's first sign-in on a fresh database: the forced change, and a forgotten password.</summary>
public class FirstSignInTests(ApiHost api) : PageTest(api), IClassFixture<ApiHost>
{
    /// <summary>
    /// With no one signed in, the test begins with an empty TokenStore and must sign in through the
    /// login page.
    /// </summary>
    protected override bool SignedIn => false;

    [Fact]
    public async Task Login_RefusesEmptyThenForcesThePasswordChange()
    {
        var nav = Services.GetRequiredService<NavigationManager>();
        var login = Render<Login>();
        login.Press("دخول");
        login.Shows("اسم المستخدم مطلوب");
        Assert.Null(Services.GetRequiredService<TokenStore>().Token);
        login.Type("اسم المستخدم", ApiFactory.UserName);
        login.Type("كلمة المرور", ApiFactory.InitialPassword);
        login.Press("دخول");
        // Signing in with the initial password must send the user to the change-password page
        // rather than the home page.
        login.WaitForAssertion(() => Assert.EndsWith("/change-password", nav.Uri), TimeSpan.FromSeconds(10));

        // The login component is disposed before the next page renders, so only one page is live
        // at a time.
        await DisposeComponentsAsync();
        var change = Render<ChangePassword>();
        change.Shows("كلمة المرور المؤقّتة");
        change.Type("كلمة المرور المؤقّتة", ApiFactory.InitialPassword);
        change.Type("كلمة المرور الجديدة", ApiFactory.Password);
        change.Type("تأكيد كلمة المرور", ApiFactory.Password);
        change.Type("بريد الاسترداد", "admin@localhost.test");
        change.Press("حفظ");
        // After the change, navigation returns to the base URI and the session no longer asks for
        // a new password.
        change.WaitForAssertion(() => Assert.Equal(nav.BaseUri, nav.Uri), TimeSpan.FromSeconds(10));
        Assert.False(Services.GetRequiredService<AuthSession>().MustChangePassword);

        await DisposeComponentsAsync();
        var forgot = Render<ForgotPassword>();
        forgot.Press("إرسال الرمز");
        forgot.Shows("اسم المستخدم مطلوب.");
        forgot.Type("اسم المستخدم", ApiFactory.UserName);
        forgot.Press("إرسال الرمز");
        forgot.Shows("رمز الاستعادة");
    }
}

[Collection(ApiCollection.Name)]
public class SessionTests(ApiHost api) : PageTest(api)
{
    /// <summary>
    /// Tokens are placed in the store by hand in each test rather than through the login page.
    /// </summary>
    protected override bool SignedIn => false;

    private TokenStore Tokens => Services.GetRequiredService<TokenStore>();

    /// <summary>The token with its expiry moved into the past (the Web reads it without checking the signature).</summary>
    private static string Expired(string token)
    {
        // A JWT has three dot-separated parts. Only the middle payload is decoded from Base64Url,
        // given an exp five minutes before now in Unix seconds (now minus 300), and encoded again;
        // the header and signature are left as they were.
        var parts = token.Split('.');
        var payload = JsonNode.Parse(Base64Url.DecodeFromChars(parts[1]))!;
        payload["exp"] = DateTimeOffset.UtcNow.AddMinutes(-5).ToUnixTimeSeconds();
        parts[1] = Base64Url.EncodeToString(Encoding.UTF8.GetBytes(payload.ToJsonString()));
        return string.Join('.', parts);
    }

    /// <summary>
    /// Signs in through the Api's test factory with the changed password and returns the "model"
    /// node that holds the token and the refresh token.
    /// </summary>
    private async Task<JsonNode> SignInAsync() => (await ApiFactory.LoginAsync(Api.CreateClient(), ApiFactory.UserName, ApiFactory.Password))["model"]!;

    /// <summary>
    /// The page is placed as MainLayout's body, so the layout's session handling runs around it.
    /// </summary>
    private IRenderedComponent<MainLayout> Layout<T>() where T : IComponent
        => Render<MainLayout>(p => p.Add(x => x.Body, b => { b.OpenComponent<T>(0); b.CloseComponent(); }));

    [Fact]
    public async Task AnExpiringTokenIsRenewedSilently_AnExpiredSessionGoesBackToLogin()
    {
        await Api.SessionAsync();
        var session = await SignInAsync();
        // An expired token paired with a valid refresh token must still let the page render. The
        // stored refresh token then differs from the original, showing a renewal took place.
        await Tokens.SetAsync(Expired((string)session["token"]!), (string)session["refreshToken"]!);
        var page = Layout<BanksPage>();
        page.Shows("إضافة بنك");
        Assert.NotEqual((string)session["refreshToken"]!, Tokens.RefreshToken);

        await Tokens.ClearAsync();
        // With no refresh token there is nothing to renew with, so the layout must redirect to
        // login carrying a return URL.
        await Tokens.SetAsync(Expired((string)session["token"]!), null);
        var nav = Services.GetRequiredService<NavigationManager>();
        await DisposeComponentsAsync();
        Layout<LockersPage>().WaitForAssertion(() => Assert.Contains("/login?returnUrl=", nav.Uri), TimeSpan.FromSeconds(10));
    }

    [Fact]
    public async Task Logout_EndsTheSessionAtTheApi()
    {
        await Api.SessionAsync();
        var session = await SignInAsync();
        await Tokens.SetAsync((string)session["token"]!, (string)session["refreshToken"]!);
        var layout = Layout<BanksPage>();
        layout.Shows("إضافة بنك");
        // The app bar's last button logs out. Afterwards the store holds no token, and the Api
        // refuses the old refresh token.
        await layout.InvokeAsync(() => layout.FindAll(".mud-appbar button").Last().Click());
        var nav = Services.GetRequiredService<NavigationManager>();
        layout.WaitForAssertion(() => Assert.EndsWith("/login", nav.Uri), TimeSpan.FromSeconds(10));
        Assert.Null(Tokens.Token);
        var refresh = await Api.CreateClient().PostAsJsonAsync("api/Auth/refresh", new { RefreshToken = (string)session["refreshToken"]! });
        Assert.False(refresh.IsSuccessStatusCode);
    }

    [Fact]
    public async Task TheMenuShowsOnlyPermittedPages_TheBranchChipShowsTheMainBranch()
    {
        var admin = await Api.SessionAsync();
        // The admin's tokens are stored so the typed group and user services can create the
        // restricted user.
        await Tokens.SetAsync((string)admin["token"]!, (string)admin["refreshToken"]!);
        var name = $"bank{Guid.NewGuid():N}"[..12];
        // The group holds only the ViewBank permission. The user gets the preload's MaxNumber and
        // the first department.
        Assert.True((await Services.GetRequiredService<IGroupApi>().CreateAsync(new GroupForm { Name = name, PermissionNames = ["ViewBank"] })).IsSuccess);
        var users = Services.GetRequiredService<IUserApi>();
        var preload = (await users.PreloadAsync()).Value!;
        var group = (await Services.GetRequiredService<IGroupApi>().ListAsync()).Value!.Single(g => g.Value == name).Key;
        var department = preload.Departments[0];
        Assert.True((await users.CreateAsync(new UserForm { Name = name, Number = preload.MaxNumber, Password = "Pass-5678", GroupId = group, DepartmentId = department.Key })).IsSuccess);
        // The admin's tokens are cleared so that AuthSession signs in as the new user alone.
        await Tokens.ClearAsync();

        Assert.True((await Services.GetRequiredService<AuthSession>().LoginAsync(name, "Pass-5678")).IsSuccess);
        var menu = Render<NavMenu>();
        // The group count is taken once, and the buttons are looked up again for each click
        // because expanding a group re-renders the menu.
        foreach (var i in Enumerable.Range(0, menu.FindAll(".mud-nav-group button").Count))
            await menu.InvokeAsync(() => menu.FindAll(".mud-nav-group button")[i].Click());
        menu.Shows("البنوك");
        // The users page needs a permission the group lacks, so it must not be listed.
        Assert.DoesNotContain("المستخدمون", menu.Markup);
        // The Api's sign-in reply carries no branch name, so the chip names the main branch from the token's claim.
        Render<BranchSwitcher>().Shows("الفرع الرئيسي");
    }
}

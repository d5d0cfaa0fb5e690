/*
 * Checks signing in and sessions over HTTP: the temporary password on first sign-in, refresh-token
 * rotation and reuse, logout, branch switching and refused logins. It also calls IAuthenticator
 * directly after Logout. Each class has its own ApiFactory, so FirstSignInTests meets the seeded
 * temporary password. SessionTests first lets SignedInClientAsync change it to
 * ApiFactory.Password. Branch checks read the JWT's claims without validating it.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Application.Service;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using Microsoft.Extensions.DependencyInjection;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The first sign-in on a fresh database: the seeded user's password is temporary.
/// </summary>
public class FirstSignInTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    [Fact]
    public async Task Seeded_user_must_change_the_temporary_password_before_any_other_route()
    {
        var client = api.CreateClient();
        var login = await ApiFactory.LoginAsync(client, ApiFactory.UserName, ApiFactory.InitialPassword);
        Assert.True((bool)login["model"]!["mustChangePassword"]!);
        ApiFactory.Authorize(client, (string)login["model"]!["token"]!);

        // Until the password is changed, other routes answer 403 and carry the
        // X-Must-Change-Password header.
        var blocked = await client.GetAsync("api/Department");
        Assert.Equal(HttpStatusCode.Forbidden, blocked.StatusCode);
        Assert.True(blocked.Headers.Contains("X-Must-Change-Password"));

        // Change-password answers with a new token in "model", which unlocks other routes. A fresh
        // database holds only the one main branch.
        var changed = await ApiFactory.ChangePasswordAsync(client, ApiFactory.InitialPassword, ApiFactory.Password);
        ApiFactory.Authorize(client, (string)changed["model"]!);
        var departments = await ApiFactory.ReadAsync(await client.GetAsync("api/Department"));
        Assert.Single(departments["model"]!.AsArray());

        var again = await ApiFactory.LoginAsync(client, ApiFactory.UserName, ApiFactory.Password);
        Assert.False((bool)again["model"]!["mustChangePassword"]!);
    }
}

/// <summary>
/// Sessions of the seeded user once its password is changed: refresh, logout, branch switch, refusals.
/// </summary>
public class SessionTests(ApiFactory api) : IClassFixture<ApiFactory>
{
    /// <summary>
    /// SignedInClientAsync is called only so the seeded password is already changed. A new login
    /// then gives this test its own refresh token.
    /// </summary>
    private async Task<(HttpClient Client, string Token, string RefreshToken)> SignInAsync()
    {
        await api.SignedInClientAsync();
        var client = api.CreateClient();
        var login = (await ApiFactory.LoginAsync(client, ApiFactory.UserName, ApiFactory.Password))["model"]!;
        return (client, (string)login["token"]!, (string)login["refreshToken"]!);
    }

    private static Task<HttpResponseMessage> RefreshAsync(HttpClient client, string refreshToken)
        => client.PostAsJsonAsync("api/Auth/refresh", new { RefreshToken = refreshToken });

    [Fact]
    public async Task Refresh_rotates_the_token_and_a_reused_one_revokes_its_family()
    {
        var (client, _, first) = await SignInAsync();

        var rotated = (await ApiFactory.ReadAsync(await RefreshAsync(client, first)))["model"]!;
        var second = (string)rotated["refreshToken"]!;
        Assert.NotEqual(first, second);
        Assert.False(string.IsNullOrEmpty((string)rotated["token"]));

        // Reusing the rotated-out token is refused and also revokes the token issued from it, so
        // the second one fails as well.
        Assert.Equal(HttpStatusCode.Unauthorized, (await RefreshAsync(client, first)).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await RefreshAsync(client, second)).StatusCode);
    }

    [Fact]
    public async Task Logout_ends_the_session()
    {
        var (client, _, refreshToken) = await SignInAsync();

        await ApiFactory.ReadAsync(await client.PostAsJsonAsync("api/Auth/logout", new { RefreshToken = refreshToken }));

        // Once logout has received the refresh token, that token can no longer be refreshed.
        Assert.Equal(HttpStatusCode.Unauthorized, (await RefreshAsync(client, refreshToken)).StatusCode);
    }

    [Fact]
    public async Task Switch_branch_moves_a_main_branch_user_and_its_session()
    {
        var (client, token, refreshToken) = await SignInAsync();
        ApiFactory.Authorize(client, token);
        var branch = (await ApiFactory.ReadAsync(await client.PostAsJsonAsync("api/Department",
            new { Name = "فرع طرابلس", IsMain = false, ParentNumber = "01" })))["model"]!;
        var branchId = (string)branch["id"]!;

        // The switched token's selectedBranchId is the new branch. A refresh made with the token
        // issued before the switch keeps it there, so the session holds the branch.
        var switched = await ApiFactory.ReadAsync(await client.PostAsJsonAsync("api/Auth/switch-branch", new { BranchId = branchId }));
        Assert.Equal(branchId, SelectedBranch((string)switched["model"]!["token"]!));

        var refreshed = await ApiFactory.ReadAsync(await RefreshAsync(client, refreshToken));
        Assert.Equal(branchId, SelectedBranch((string)refreshed["model"]!["token"]!));
    }

    [Fact]
    public async Task Permission_check_after_logout_is_refused()
    {
        // A scope with no request behind it. After Logout, both permission checks fail and the
        // response state becomes Unauthorized.
        using var scope = api.Services.CreateScope();
        var authenticator = scope.ServiceProvider.GetRequiredService<IAuthenticator>();
        authenticator.Logout();

        Assert.False(await authenticator.HasPermission(EnumPermission.Search));
        Assert.False(await authenticator.IsCorrectAsync(EnumPermission.Search, fromController: true));
        Assert.Equal(Core.Shared.ResponseState.Unauthorized, authenticator.Response.State);
    }

    [Theory]
    [InlineData(ApiFactory.UserName, "wrong-password")]
    [InlineData("", ApiFactory.InitialPassword)]
    public async Task Login_is_refused_with_the_login_failure_message(string userName, string password)
    {
        // A wrong password and an empty user name both get 401 and the same UserLoginFail text
        // under "message".
        var reply = await api.CreateClient().PostAsJsonAsync("api/Auth/login", new { Username = userName, Password = password });

        Assert.Equal(HttpStatusCode.Unauthorized, reply.StatusCode);
        Assert.Equal(Messages.UserLoginFail, (string)JsonNode.Parse(await reply.Content.ReadAsStringAsync())!["message"]!);
    }

    /// <summary>
    /// Takes the first selectedBranchId claim and throws when the token has none.
    /// </summary>
    private static string SelectedBranch(string token)
        => new JwtSecurityTokenHandler().ReadJwtToken(token).Claims.First(c => c.Type == "selectedBranchId").Value;
}

using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Application;
using SqlServerStandIn;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api's own host on the SQL Server stand-in, with a fresh database for each factory: use it as a
/// class or collection fixture, so the start (schema, seeding, settings cache) runs once for its tests.
/// The "auth" rate limit (10 a minute) counts every sign-in made through one factory.
/// </summary>
public class ApiFactory : WebApplicationFactory<Program>
{
    public const string UserName = "مستخدم النظام";
    public const string InitialPassword = "12345";
    public const string Password = "Pass-1234";

    private readonly string _database = Path.Combine(Path.GetTempPath(), $"ixdalor-api-{Guid.NewGuid():N}.db");
    private readonly SemaphoreSlim _signIn = new(1, 1);
    private string _token;

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseEnvironment("Production");
        builder.UseSetting(StandIn.DataSourceSetting, _database);
        new StandIn().Configure(builder);
    }

    /// <summary>
    /// A client carrying the seeded user's token. The first call signs in and changes the temporary
    /// password to <see cref="Password"/>; later calls reuse that token.
    /// </summary>
    public async Task<HttpClient> SignedInClientAsync()
    {
        await _signIn.WaitAsync();
        try
        {
            if (_token is null)
            {
                var client = CreateClient();
                var login = await LoginAsync(client, UserName, InitialPassword);
                Authorize(client, (string)login["model"]!["token"]!);
                _token = (string)(await ChangePasswordAsync(client, InitialPassword, Password))["model"]!;
            }
        }
        finally
        {
            _signIn.Release();
        }
        return Authorize(CreateClient(), _token);
    }

    /// <summary>
    /// The parameters the Wpf hands its business classes, in the scope, as the client's user: for
    /// the jobs the Wpf alone runs, with no Api route.
    /// </summary>
    public static ApplicationParameters WpfParameters(IServiceScope scope, HttpClient client)
    {
        var token = new JwtSecurityTokenHandler().ReadJwtToken(client.DefaultRequestHeaders.Authorization!.Parameter);
        scope.ServiceProvider.GetRequiredService<IHttpContextAccessor>().HttpContext = new DefaultHttpContext { User = new(new ClaimsIdentity(token.Claims, "Bearer")) };
        return scope.ServiceProvider.GetRequiredService<ApplicationParameters>();
    }

    public static HttpClient Authorize(HttpClient client, string token)
    {
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
        return client;
    }

    public static async Task<JsonNode> ChangePasswordAsync(HttpClient client, string current, string password)
        => await ReadAsync(await client.PostAsJsonAsync("api/Auth/change-password", new
        {
            CurrentPassword = current,
            NewPassword = password,
            ConfirmNewPassword = password,
            Email = "admin@localhost.test"
        }));

    public static async Task<JsonNode> LoginAsync(HttpClient client, string userName, string password)
        => await ReadAsync(await client.PostAsJsonAsync("api/Auth/login", new { Username = userName, Password = password }));

    /// <summary>
    /// The reply's Response body, after checking it succeeded.
    /// </summary>
    public static async Task<JsonNode> ReadAsync(HttpResponseMessage response)
    {
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode} {body}");
        return JsonNode.Parse(body)!;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        // Only this factory's pool: clearing all of them disposes connections that other factories,
        // running in parallel, have just taken from theirs.
        SqliteConnection.ClearPool(new SqliteConnection("Data Source=" + _database));
        File.Delete(_database);
    }
}

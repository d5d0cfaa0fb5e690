using System.Net.Http.Json;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using IxdaLor.ERP.Api.Tests;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Server.ProtectedBrowserStorage;
using Microsoft.AspNetCore.DataProtection;
using Microsoft.Extensions.DependencyInjection;
using MudBlazor;
using MudBlazor.Services;

namespace IxdaLor.ERP.Web.Tests;

/// <summary>
/// The Api's host shared by the page tests of a collection, with the seeded user's password changed
/// and one session (token and refresh token) taken for the pages.
/// </summary>
public sealed class ApiHost : ApiFactory
{
    public JsonNode Session { get; private set; } = null!;

    public async Task<JsonNode> SessionAsync()
    {
        if (Session is null)
        {
            await SignedInClientAsync();
            Session = (await LoginAsync(CreateClient(), UserName, Password))["model"]!;
        }
        return Session;
    }

    /// <summary>A client carrying the session's token, to check what the pages sent.</summary>
    public HttpClient Client() => Authorize(CreateClient(), (string)Session["token"]!);

    public async Task<JsonNode> GetAsync(string url) => (await ReadAsync(await Client().GetAsync(url)))["model"]!;

    /// <summary>The reply's model as JSON text, unescaped, to look for what a page sent.</summary>
    public async Task<string> TextAsync(string url)
        => (await GetAsync(url)).ToJsonString(new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping });

    public async Task<JsonNode> PostAsync(string url, object body)
        => (await ReadAsync(await Client().PostAsJsonAsync(url, body)))["model"]!;
}

[CollectionDefinition(Name)]
public sealed class ApiCollection : ICollectionFixture<ApiHost>
{
    public const string Name = "api";
}

/// <summary>
/// A bunit context with the Web's own registrations (Program.cs): its token store, session and
/// authentication state, the permission policies, MudBlazor, and every typed Api client, whose
/// HttpClient reaches the in-process Api host.
/// </summary>
public abstract class PageTest : BunitContext, IAsyncLifetime
{
    protected readonly ApiHost Api;

    protected PageTest(ApiHost api)
    {
        Api = api;
        JSInterop.Mode = JSRuntimeMode.Loose;
        Services.AddSingleton<IDataProtectionProvider>(new EphemeralDataProtectionProvider());
        Services.AddMudServices();
        Services.AddScoped<ProtectedLocalStorage>();
        Services.AddScoped<TokenStore>();
        Services.AddScoped<AuthSession>();
        Services.AddScoped<JwtAuthStateProvider>();
        Services.AddScoped<AuthenticationStateProvider>(sp => sp.GetRequiredService<JwtAuthStateProvider>());
        Services.AddSingleton<IAuthorizationPolicyProvider, PermissionPolicyProvider>();
        Services.AddAuthorizationCore();
        Services.AddTransient<IAuthorizationService, DefaultAuthorizationService>();
        Services.AddCascadingAuthenticationState();
        Services.AddTransient(_ => new HttpClient(api.Server.CreateHandler()) { BaseAddress = new Uri("http://localhost/") });
        foreach (var client in typeof(ApiClientBase).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ApiClientBase)) && !t.IsAbstract))
            foreach (var contract in client.GetInterfaces())
                Services.AddScoped(contract, client);
    }

    protected virtual bool SignedIn => true;

    public async Task InitializeAsync()
    {
        if (SignedIn)
        {
            var session = await Api.SessionAsync();
            await Services.GetRequiredService<TokenStore>().SetAsync((string)session["token"]!, (string)session["refreshToken"]!);
        }
    }

    async Task IAsyncLifetime.DisposeAsync() => await base.DisposeAsync();

    /// <summary>Renders the dialog host, then the page; dialogs the page opens show in the host.</summary>
    /// <summary>
    /// A person adds a record through the page's dialog: saving it empty is refused with the
    /// required field's message, then the filled form is saved and the page and the Api list it.
    /// </summary>
    protected async Task<IRenderedComponent<TPage>> AddThroughDialogAsync<TPage>(string add, string refusal, string url, string name,
        Action? fill = null, params (string Label, string Value)[] fields) where TPage : Microsoft.AspNetCore.Components.IComponent
    {
        var cut = Page<TPage>();
        cut.Press(add);
        Dialogs.Press("حفظ");
        Dialogs.Shows(refusal);
        fill?.Invoke();
        foreach (var (label, value) in fields)
            Dialogs.Type(label, value);
        Dialogs.Press("حفظ");
        cut.WaitForAssertion(() => Assert.True(cut.Markup.Contains(name), Snacks.Markup), TimeSpan.FromSeconds(10));
        Assert.Contains(name, await Api.TextAsync(url));
        return cut;
    }

    protected IRenderedComponent<MudDialogProvider> Dialogs = null!;
    protected IRenderedComponent<MudPopoverProvider> Popovers = null!;
    protected IRenderedComponent<MudSnackbarProvider> Snacks = null!;

    /// <summary>Renders the dialog and popover hosts, then the page; dialogs the page opens show in the host.</summary>
    protected IRenderedComponent<T> Page<T>(Action<ComponentParameterCollectionBuilder<T>>? parameters = null)
        where T : Microsoft.AspNetCore.Components.IComponent
    {
        Dialogs = Render<MudDialogProvider>();
        Popovers = Render<MudPopoverProvider>();
        Snacks = Render<MudSnackbarProvider>();
        return Render(parameters ?? (_ => { }));
    }
}

/// <summary>What a person does on a page: type into a labelled field, press a button, read the page.</summary>
public static class Person
{
    public static void Type<T>(this IRenderedComponent<T> cut, string label, string value) where T : Microsoft.AspNetCore.Components.IComponent
    {
        static string Text(AngleSharp.Dom.IElement e) => e.TextContent.Trim().TrimEnd('*').Trim();
        string? id = null;
        cut.WaitForAssertion(() => id = (cut.FindAll(".form-field").FirstOrDefault(f => Text(f.Children[0]) == label)?.QuerySelector("input,textarea")
                  ?? cut.Find("#" + cut.FindAll("label").First(l => Text(l) == label).GetAttribute("for"))).Id, TimeSpan.FromSeconds(10));
        cut.InvokeAsync(() =>
        {
            var input = cut.Find($"#{id}");
            if (input.HasAttribute("blazor:oninput"))
                input.Input(value);
            else
                input.Change(value);
        });
        cut.WaitForAssertion(() => Assert.Equal(value, cut.Find($"#{id}").GetAttribute("value")), TimeSpan.FromSeconds(5));
    }

    public static void Press<T>(this IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent
    {
        cut.WaitForAssertion(() => Assert.Contains(cut.FindAll("button"), b => b.TextContent.Trim() == text && !b.HasAttribute("disabled")), TimeSpan.FromSeconds(10));
        cut.InvokeAsync(() => cut.FindAll("button").Last(b => b.TextContent.Trim() == text).Click()).GetAwaiter().GetResult();
    }

    /// <summary>Opens the select under the labelled field and picks the item with the given text.</summary>
    public static void Pick<T>(this IRenderedComponent<T> cut, IRenderedComponent<MudBlazor.MudPopoverProvider> popovers, string label, string item)
        where T : Microsoft.AspNetCore.Components.IComponent
    {
        AngleSharp.Dom.IElement Field() => cut.FindAll(".form-field").First(f => f.Children[0].TextContent.Trim().TrimEnd('*').Trim() == label);
        cut.WaitForAssertion(() => Assert.Null(Field().QuerySelector(".mud-disabled, [disabled]")), TimeSpan.FromSeconds(10));
        cut.InvokeAsync(() =>
        {
            var select = Field().QuerySelector(".mud-select [blazor\\:onmousedown], .mud-select [blazor\\:onclick]")!;
            if (select.HasAttribute("blazor:onmousedown")) select.MouseDown(); else select.Click();
        });
        popovers.Choose(item);
    }

    /// <summary>Clicks the item with the given text in an open list (a select's or an autocomplete's).</summary>
    public static void Choose(this IRenderedComponent<MudBlazor.MudPopoverProvider> popovers, string item)
    {
        popovers.WaitForAssertion(() => Assert.Contains(popovers.FindAll(".mud-list-item"), i => i.TextContent.Trim() == item), TimeSpan.FromSeconds(10));
        popovers.InvokeAsync(() => popovers.FindAll(".mud-list-item").First(i => i.TextContent.Trim() == item).Click()).GetAwaiter().GetResult();
    }

    public static void Shows<T>(this IRenderedComponent<T> cut, string text) where T : Microsoft.AspNetCore.Components.IComponent
        => cut.WaitForAssertion(() => Assert.Contains(text, cut.Markup), TimeSpan.FromSeconds(10));
}

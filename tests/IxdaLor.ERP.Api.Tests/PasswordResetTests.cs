/*
 * Tests of password recovery by a mailed code and of an administrator's reset, against an Api
 * whose SMTP port points at a TcpListener opened by MailApiFactory. The listener answers just
 * enough SMTP to take each DATA block and push its raw text onto an unbounded channel.
 * NextCodeAsync takes the next text from that channel, decodes its Base64 body and returns the To
 * address and the eight-character code. Each test creates a user through the admin client, signs
 * in with the first password and changes it, then calls forgot-password and reset-password or the
 * admin reset and checks the replies and the mail.
 */
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Channels;
using Microsoft.AspNetCore.Hosting;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Infrastructure;

namespace IxdaLor.ERP.Api.Tests;

/// <summary>
/// The Api sending its mail over SMTP to a small receiver of the test's own (EmailSettings:SmtpPort),
/// which keeps each message's text.
/// </summary>
public class MailApiFactory : ApiFactory
{
    /// <summary>
    /// Port 0 lets the system choose a free port. Because Start runs in the constructor,
    /// LocalEndpoint already holds the real port when ConfigureWebHost reads it.
    /// </summary>
    private readonly TcpListener _smtp = new(IPAddress.Loopback, 0);
    /// <summary>
    /// Unbounded, so TryWrite succeeds for every message while the writer is not completed.
    /// </summary>
    public readonly Channel<string> Mail = Channel.CreateUnbounded<string>();

    public MailApiFactory()
    {
        _smtp.Start();
        // Started without being awaited. It keeps accepting connections until Dispose stops the
        // listener.
        _ = ReceiveAsync();
    }

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        base.ConfigureWebHost(builder);
        builder.UseSetting("EmailSettings:SmtpPort", ((IPEndPoint)_smtp.LocalEndpoint).Port.ToString());
    }

    /// <summary>
    /// Serves one connection at a time. It sends the greeting, then answers "250 ok" to each
    /// command before DATA and "354" to DATA. Each following line is collected without a reply
    /// until a lone ".", which stores the text and answers "250 kept". QUIT, or the client closing,
    /// ends the connection with "221 bye".
    /// </summary>
    private async Task ReceiveAsync()
    {
        while (true)
        {
            using var connection = await _smtp.AcceptTcpClientAsync();
            using var reader = new StreamReader(connection.GetStream());
            // SMTP needs CRLF line ends. AutoFlush sends each reply at once, which the client must
            // have before it sends its next line.
            using var writer = new StreamWriter(connection.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
            await writer.WriteLineAsync("220 ready");
            StringBuilder? data = null;
            // ReadLineAsync returns null once the client closes the stream, which ends the loop
            // just as QUIT does.
            for (var line = await reader.ReadLineAsync(); line is not null && !line.StartsWith("QUIT"); line = await reader.ReadLineAsync())
            {
                if (data is null && line.StartsWith("DATA"))
                    (data, line) = (new StringBuilder(), "354 go on");
                else if (data is not null && line != ".")
                {
                    // Lines are kept with plain "\n" ends, so the blank line between headers and
                    // body becomes the "\n\n" that NextCodeAsync looks for.
                    data.Append(line).Append('\n');
                    continue;
                }
                else if (data is not null)
                    (data, line) = (null, Mail.Writer.TryWrite(data.ToString()) ? "250 kept" : "451 not kept");
                else
                    line = "250 ok";
                await writer.WriteLineAsync(line);
            }
            await writer.WriteLineAsync("221 bye");
        }
    }

    /// <summary>
    /// The recipient and the code of the next mail: its body is Base64 HTML with the code in a paragraph.
    /// </summary>
    public async Task<(string To, string Code)> NextCodeAsync()
    {
        // WaitAsync throws TimeoutException after 30 seconds without mail, which fails the calling
        // test.
        var message = await Mail.Reader.ReadAsync().AsTask().WaitAsync(TimeSpan.FromSeconds(30));
        // The body is everything after the first blank line. Its Base64 lines are joined by
        // removing the "\n" before decoding. For "To: a\n\nPGI+\nPC9iPg==" the decoded text is
        // "<b></b>".
        var html = Encoding.UTF8.GetString(Convert.FromBase64String(message[(message.IndexOf("\n\n") + 2)..].Replace("\n", "")));
        // The To header is found by a multiline match. The code is eight characters from A-Z and
        // 2-9 directly before "</p>". A missing match gives an empty string.
        return (Regex.Match(message, "^To: (.+)$", RegexOptions.Multiline).Groups[1].Value, Regex.Match(html, ">([A-Z2-9]{8})</p>").Groups[1].Value);
    }

    protected override void Dispose(bool disposing)
    {
        // Stopping the listener makes the pending AcceptTcpClientAsync fail, which ends the
        // receive loop.
        _smtp.Stop();
        base.Dispose(disposing);
    }
}

/// <summary>
/// Password recovery by a code mailed over SMTP, and an administrator's reset of another user's password.
/// The "auth" rate limit (10 a minute) counts the sign-ins and the forgot and reset calls of all its tests.
/// </summary>
public class PasswordResetTests(MailApiFactory api) : IClassFixture<MailApiFactory>
{
    /// <summary>
    /// Signs the admin in, finds the main department's key by its listed name, and makes a group
    /// holding only ViewUser. It then creates the user with the first password "First-123" and
    /// returns the admin client and the new user's id. The class shares one database, so each test
    /// passes a name and number of its own.
    /// </summary>
    private async Task<(HttpClient Admin, string User)> UserAsync(string name, int number, string? email = null)
    {
        var admin = await api.SignedInClientAsync();
        var branch = AdminCalls.KeyOf(await AdminCalls.ListAsync(admin.GetAsync("api/Department")), "01 - الادارة الرئيسية");
        var group = await admin.PostOkAsync("api/Group", new { Name = "مجموعة " + name, PermissionNames = new[] { "ViewUser" } });
        var user = await admin.PostOkAsync("api/User", new { Name = name, Number = number, Password = "First-123", GroupId = group["id"], DepartmentId = branch, Email = email });
        return (admin, (string)user["id"]!);
    }

    /// <summary>
    /// Signs the user in with its temporary password and changes it, giving the e-mail address the change asks for.
    /// </summary>
    private async Task<HttpClient> ChangeFirstPasswordAsync(string name, string password, string newPassword, string email)
    {
        var client = api.CreateClient();
        // A new user, or one an administrator has reset, must change its password at sign-in,
        // which this asserts.
        var login = (await ApiFactory.LoginAsync(client, name, password))["model"]!;
        Assert.True((bool)login["mustChangePassword"]!);
        ApiFactory.Authorize(client, (string)login["token"]!);
        // The change returns a new token in "model", and it replaces the first one on the client.
        var changed = await ApiFactory.ReadAsync(await client.PostAsJsonAsync("api/Auth/change-password",
            new { CurrentPassword = password, NewPassword = newPassword, ConfirmNewPassword = newPassword, Email = email }));
        return ApiFactory.Authorize(client, (string)changed["model"]!);
    }

    /// <summary>
    /// Asserts the status code and returns the "message" field of the JSON body.
    /// </summary>
    private static async Task<string> RefusedAsync(Task<HttpResponseMessage> call, HttpStatusCode status)
    {
        var response = await call;
        Assert.Equal(status, response.StatusCode);
        return (string)JsonNode.Parse(await response.Content.ReadAsStringAsync())!["message"]!;
    }

    [Fact]
    public async Task Mailed_code_sets_the_new_password_and_a_wrong_or_expired_code_is_refused()
    {
        await UserAsync("نادية", 40);
        var client = await ChangeFirstPasswordAsync("نادية", "First-123", "Nadia-123", "nadia@localhost.test");
        // A local function for the reset call: the username, a code and the new password, posted
        // with the client already signed in.
        Task<HttpResponseMessage> Reset(string code, string password)
            => client.PostAsJsonAsync("api/Auth/reset-password", new { Username = "نادية", Code = code, NewPassword = password });

        Assert.Equal(Messages.PasswordResetCodeSentGeneric, (string)(await ApiFactory.ReadAsync(
            await client.PostAsJsonAsync("api/Auth/forgot-password", new { Username = "نادية" })))["message"]!);
        var (to, code) = await api.NextCodeAsync();
        Assert.Equal("nadia@localhost.test", to);

        // A wrong code is refused with the invalid-code message, and the right code still works on
        // the next line.
        Assert.Equal(Messages.PasswordResetCodeInvalid, await RefusedAsync(Reset("AAAAAAAA", "Nadia-456"), HttpStatusCode.BadRequest));
        // The lower-cased code is accepted, so the comparison ignores case.
        await ApiFactory.ReadAsync(await Reset(code.ToLowerInvariant(), "Nadia-456"));
        // The new password signs in and no longer asks for a change.
        Assert.False((bool)(await ApiFactory.LoginAsync(client, "نادية", "Nadia-456"))["model"]!["mustChangePassword"]!);

        await ApiFactory.ReadAsync(await client.PostAsJsonAsync("api/Auth/forgot-password", new { Username = "نادية" }));
        (_, code) = await api.NextCodeAsync();
        // Sets ExpiresAt on every token row straight in the database, one minute in the past, so
        // the code just mailed has expired.
        using (var scope = api.Services.CreateScope())
            await scope.ServiceProvider.GetRequiredService<ERPDbContext>().PasswordResetTokens
                .ExecuteUpdateAsync(s => s.SetProperty(t => t.ExpiresAt, DateTime.Now.AddMinutes(-1)));
        // An expired code gets the same message as a wrong one.
        Assert.Equal(Messages.PasswordResetCodeInvalid, await RefusedAsync(Reset(code, "Nadia-789"), HttpStatusCode.BadRequest));
    }

    [Fact]
    public async Task Email_given_to_a_user_when_created_or_edited_is_kept_and_receives_the_reset_code()
    {
        var (admin, user) = await UserAsync("سمير", 42, "samir@localhost.test");
        var read = await admin.GetOkAsync($"api/User/{user}");
        Assert.Equal("samir@localhost.test", (string)read["email"]!);

        // The whole read model is changed and put back, so the user's other fields go back as they
        // were read.
        read["email"] = "samir.new@localhost.test";
        await Books.OkAsync(admin.PutAsJsonAsync($"api/User/{user}", read));

        Assert.Equal("samir.new@localhost.test", (string)(await admin.GetOkAsync($"api/User/{user}"))["email"]!);
        // A client that is not signed in can ask for a code.
        await ApiFactory.ReadAsync(await api.CreateClient().PostAsJsonAsync("api/Auth/forgot-password", new { Username = "سمير" }));
        // The mail goes to the edited address, not the one given at creation.
        Assert.Equal("samir.new@localhost.test", (await api.NextCodeAsync()).To);
    }

    [Fact]
    public async Task Admin_reset_gives_another_user_a_temporary_password_to_change_at_sign_in()
    {
        var (admin, user) = await UserAsync("كريم", 41);

        // The response model is the temporary password itself.
        var temporary = (string)(await admin.PostOkAsync("api/Auth/admin-reset-password", new { UserId = user }))!;

        Assert.Equal(8, temporary.Length);
        var client = await ChangeFirstPasswordAsync("كريم", temporary, "Karim-456", "karim@localhost.test");
        // The user holds only ViewUser, so a reset it attempts is refused with 403 and this
        // message, trailing space included.
        Assert.Equal("ليست لديك الصلاحية لإتمام العملية ", await RefusedAsync(
            client.PostAsJsonAsync("api/Auth/admin-reset-password", new { UserId = user }), HttpStatusCode.Forbidden));
    }
}

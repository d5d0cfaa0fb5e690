/*
 * Key strings for the email and SMTP settings block. Every key starts with the Email. prefix, so
 * the whole block shares one namespace of keys.
 */
namespace IxdaLor.ERP.Core.Constants;

/// <summary>
/// Canonical keys for the Email / SMTP settings block.
/// </summary>
public static class EmailSettingKeys
{
    public const string UseSmtp = "Email.UseSmtp";
    public const string SmtpServer = "Email.SmtpServer";
    public const string SmtpPort = "Email.SmtpPort";
    public const string SmtpUsername = "Email.SmtpUsername";
    public const string FromEmail = "Email.FromEmail";
    public const string FromName = "Email.FromName";
    public const string EnableSsl = "Email.EnableSsl";

    /// <summary>
    /// Only this key carries the .Protected suffix, and no plain password key is defined here.
    /// </summary>
    public const string SmtpPasswordProtected = "Email.SmtpPassword.Protected";
}

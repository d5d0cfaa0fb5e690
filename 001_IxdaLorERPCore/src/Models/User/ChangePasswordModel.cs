namespace IxdaLor.ERP.Core.Models.User
{
    /// <summary>
    /// Password change: the current password, the new one twice, and an e-mail that is only read
    /// when the account has none yet (null leaves it unchanged).
    /// </summary>
    public class ChangePasswordModel
    {
        public string Password { get; set; }

        public string NewPassword { get; set; }

        public string ConfirmNewPassword { get; set; }

        public string? Email { get; set; }
    }
}

/*
 * Exception for a duplicate account name; the name constructor quotes the name inside a fixed
 * Arabic message.
 */
namespace IxdaLor.ERP.Application.Handlers.Accounts.Exceptions;



public class DuplicateAccountException : Exception
{
    public DuplicateAccountException(string name)
        : base($"الحساب باسم '{name}' موجود مسبقاً") { }

    public DuplicateAccountException(string message, Exception innerException)
        : base(message, innerException) { }
}

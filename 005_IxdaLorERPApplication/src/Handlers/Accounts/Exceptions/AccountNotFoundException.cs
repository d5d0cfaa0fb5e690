/*
 * Exception for an account that is not found; the Guid constructor puts the identifier into a
 * fixed Arabic message.
 */
namespace IxdaLor.ERP.Application.Handlers.Accounts.Exceptions;



public class AccountNotFoundException : Exception
{
    public AccountNotFoundException(Guid id)
        : base($"الحساب بالمعرف {id} غير موجود") { }

    public AccountNotFoundException(string message) : base(message) { }
    public AccountNotFoundException(string message, Exception innerException) : base(message, innerException) { }
}

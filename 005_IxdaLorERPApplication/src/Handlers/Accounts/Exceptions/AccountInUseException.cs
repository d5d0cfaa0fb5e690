/*
 * Exception for an account that cannot be disabled because it is in use; the Guid constructor puts
 * the identifier into a fixed Arabic message.
 */
namespace IxdaLor.ERP.Application.Handlers.Accounts.Exceptions;



public class AccountInUseException : Exception
{
    public AccountInUseException(Guid id)
        : base($"لا يمكن تعطيل الحساب بالمعرف {id} لأنه قيد الاستخدام") { }

    public AccountInUseException(string message) : base(message) { }
    public AccountInUseException(string message, Exception innerException) : base(message, innerException) { }
}

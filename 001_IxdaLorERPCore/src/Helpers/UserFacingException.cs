/*
 * Sealed exception carrying a message and, optionally, the exception that caused it.
 */
namespace IxdaLor.ERP.Core.Helpers
{
    public sealed class UserFacingException : Exception
    {
        public UserFacingException(string message) : base(message) { }
        public UserFacingException(string message, Exception inner) : base(message, inner) { }
    }
}

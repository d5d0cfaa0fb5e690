/*
 * Immutable positional record pairing a username and password; value equality compares both.
 */
namespace IxdaLor.ERP.Application.Contracts
{
    public record LoginRequest(string Username, string Password);
}

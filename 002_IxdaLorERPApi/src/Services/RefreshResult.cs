/*
 * Outcome of a refresh: new tokens on success, otherwise an error message.
 */
namespace IxdaLor.ERP.Api.Services;

public sealed record RefreshResult(SessionTokens? Tokens, string? Error)
{
    public bool Succeeded => Tokens is not null;
}

/*
 * The access token and the raw refresh token, returned to the client together.
 */
namespace IxdaLor.ERP.Api.Services;

public sealed record SessionTokens(string AccessToken, string RefreshToken);

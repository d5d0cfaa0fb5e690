using System.Text;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;

namespace IxdaLor.ERP.Api.HostBuilders;

/// <summary>
/// JWT bearer sign-in for the tokens ApiAuthenticator issues: HS256 with the secret from
/// Security:JwtSecretKey, no issuer or audience.
/// </summary>
public static class CustomJwtAuthExtention
{
    public const string SecretKeySetting = "Security:JwtSecretKey";

    public static string ReadJwtSecretKey(IConfiguration configuration)
        => configuration[SecretKeySetting]
           ?? throw new InvalidOperationException(SecretKeySetting + " is not set.");

    public static IServiceCollection AddCustomJwtAuth(this IServiceCollection services, IConfiguration configuration)
    {
        services.AddAuthentication(JwtBearerDefaults.AuthenticationScheme)
            .AddJwtBearer(options =>
            {
                // Claims keep the names the token was written with ("sid", "permission", ...).
                options.MapInboundClaims = false;
                options.TokenValidationParameters = new TokenValidationParameters
                {
                    ValidateIssuerSigningKey = true,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(ReadJwtSecretKey(configuration))),
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true
                };
            });
        return services;
    }
}

/*
 * Checks AesSecretProtector with a key read from Secrets:EncryptionKey. A value reads back, and
 * protecting the same text twice gives different outputs. Tampered input, another key, non-base64
 * input or a missing key all read as null, and protecting without a valid key throws.
 */
using System.Security.Cryptography;
using IxdaLor.ERP.Infrastructure.Services;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging.Abstractions;

namespace IxdaLor.ERP.Tests.Infrastructure;

public class AesSecretProtectorTests
{
    private static AesSecretProtector Protector(string? key) =>
        new(new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string?> { ["Secrets:EncryptionKey"] = key }).Build(),
            NullLogger<AesSecretProtector>.Instance);

    /// <summary>
    /// 32 random bytes, base64-encoded, as the protector expects.
    /// </summary>
    private static string NewKey() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));

    [Fact]
    public void A_secret_reads_back_and_each_protection_differs()
    {
        var protector = Protector(NewKey());

        var first = protector.Protect("smtp-pass");
        var second = protector.Protect("smtp-pass");

        // Each Protect call uses fresh randomness, so equal secrets do not give equal stored
        // values.
        Assert.NotEqual(first, second);
        Assert.Equal("smtp-pass", protector.Unprotect(first));
        Assert.Equal("smtp-pass", protector.Unprotect(second));
    }

    [Fact]
    public void A_tampered_value_or_another_key_reads_as_null()
    {
        var protector = Protector(NewKey());
        var packed = Convert.FromBase64String(protector.Protect("smtp-pass"));
        // Flipping one bit of the last byte is enough to make the read fail.
        packed[^1] ^= 1;

        Assert.Null(protector.Unprotect(Convert.ToBase64String(packed)));
        Assert.Null(Protector(NewKey()).Unprotect(protector.Protect("smtp-pass")));
        // Undecodable input reads as null rather than throwing.
        Assert.Null(protector.Unprotect("not base64!"));
    }

    [Theory]
    [InlineData(null)]
    [InlineData("c2hvcnQ=")]
    public void Without_a_32_byte_key_saving_refuses_and_reading_yields_nothing(string? key)
    {
        var protector = Protector(key);

        Assert.False(protector.IsConfigured);
        Assert.Throws<InvalidOperationException>(() => protector.Protect("x"));
        // An unconfigured protector reads nothing, even a value protected with a valid key.
        Assert.Null(protector.Unprotect(Protector(NewKey()).Protect("x")));
    }
}

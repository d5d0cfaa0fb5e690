/*
 * Checks that PasswordHasherService hashes so that verification is case-sensitive, that a value
 * not in its hash format never verifies, and that a blank password is refused.
 */
using IxdaLor.ERP.Application.Services;

namespace IxdaLor.ERP.Tests.Application;

public class PasswordHasherServiceTests
{
    private readonly PasswordHasherService _hasher = new();

    [Fact]
    public void A_hash_verifies_its_password_only()
    {
        var hash = _hasher.Hash("S3cret!pass");

        Assert.True(_hasher.IsHashed(hash));
        Assert.True(_hasher.Verify(hash, "S3cret!pass"));
        Assert.False(_hasher.Verify(hash, "s3cret!pass"));
    }

    [Fact]
    public void A_stored_plain_text_password_never_verifies()
    {
        Assert.False(_hasher.IsHashed("S3cret!pass"));
        // Even when the stored value equals the candidate, a value that IsHashed rejects fails
        // verification.
        Assert.False(_hasher.Verify("S3cret!pass", "S3cret!pass"));
    }

    [Fact]
    public void An_empty_password_cannot_be_hashed()
    {
        // A single space counts as empty and throws ArgumentException.
        Assert.Throws<ArgumentException>(() => _hasher.Hash(" "));
    }
}

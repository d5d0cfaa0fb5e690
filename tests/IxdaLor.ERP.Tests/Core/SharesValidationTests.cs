/*
 * Checks SharesValidation rules. Each check returns whether the value passed. On failure it adds a
 * message under the field key, and these errors accumulate in the validator's Errors dictionary
 * across calls.
 */
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Tests.Core;

public class SharesValidationTests
{
    [Fact]
    public async Task Password_policy_reports_every_unmet_rule_on_the_field()
    {
        var validator = new SharesValidation();

        // With a minimum of 8 and all four rules, "  abc  " meets only the lowercase rule. It
        // yields four errors: length, uppercase, digit and special character.
        var weak = await validator.MeetsPasswordPolicy("  abc  ", "Password", "كلمة المرور", 8,
            requireUppercase: true, requireLowercase: true, requireDigit: true, requireSpecialCharacter: true);
        // A fresh validator keeps the strong password's result apart from the weak one's errors.
        var strong = await new SharesValidation().MeetsPasswordPolicy("Abcdef1!", "Password", "كلمة المرور", 8,
            true, true, true, true);

        Assert.False(weak);
        Assert.Equal(4, validator.Errors["Password"].Length);
        // The length message quotes the minimum of 8.
        Assert.Contains(validator.Errors["Password"], e => e.Contains("8"));
        Assert.True(strong);
    }

    [Fact]
    public async Task Amount_and_selection_checks_separate_valid_from_invalid_values()
    {
        var validator = new SharesValidation();

        // Fractions above zero pass.
        Assert.True(await validator.MoreThanZero(0.5m, "Price", "السعر"));
        Assert.False(await validator.MoreThanZero(0, "Quantity", "الكمية"));
        // Zero passes ZeroOrMore but failed MoreThanZero above.
        Assert.True(await validator.ZeroOrMore(0, "Reduction", "الخصم"));
        Assert.False(await validator.ZeroOrMore(-1, "Paid", "المدفوع"));
        // An empty Guid counts as nothing selected.
        Assert.False(await validator.IsSelected(Guid.Empty, "Account", "الحساب"));
        Assert.True(await validator.IsSelected(Guid.NewGuid(), "Store", "المخزن"));
        // A date in 1900 is rejected as not a true date.
        Assert.False(await validator.TrueDate(new DateTime(1900, 6, 1), "Date", "التاريخ"));

        // Only failed checks leave keys; Price, Reduction and Store passed and add none.
        Assert.Equal(new[] { "Account", "Date", "Paid", "Quantity" }, validator.Errors.Keys.OrderBy(k => k));
    }

    [Fact]
    public async Task Email_check_rejects_blank_and_malformed_addresses()
    {
        var validator = new SharesValidation();

        Assert.True(await validator.IsEmail("user@example.com", "Email", "البريد"));
        Assert.False(await validator.IsEmail("user@", "Email", "البريد"));
        Assert.False(await validator.IsEmail(" ", "Email", "البريد"));
        // Both failures land under the one Email key, so messages stack per field.
        Assert.Equal(2, validator.Errors["Email"].Length);
    }
}

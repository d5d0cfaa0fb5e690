/*
 * Collects validation failures by property name. Each check tests one value, appends a message
 * under that property in Errors when it fails, and returns the result as an already completed
 * Task<bool>. Messages build up across calls, so one instance can gather every failure of a form;
 * no method here removes entries. Most checks treat null as missing and then parse the value's
 * ToString text, so strings and boxed numbers go through the same path.
 */
using System.Linq;
using IxdaLor.ERP.Core.Helpers;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Core.Validations;

public class SharesValidation
{
    /// <summary>
    /// Maps a property name to all of its messages, in the order they were added.
    /// </summary>
    public Dictionary<string, string[]> Errors { get; } = [];

    public Task<bool> IsRequired(string value, string propertyName, string displayName)
    {
        // Whitespace-only text counts as missing. displayName is appended straight after the
        // message with no space between them.
        if (string.IsNullOrWhiteSpace(value))
        {
            AddError(propertyName, Messages.IsRequired + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task<bool> IsRequired(Guid? value, string propertyName, string displayName)
    {
        if (!value.HasValue)
        {
            AddError(propertyName, Messages.IsRequired + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task<bool> MeetsPasswordPolicy(string value,
        string propertyName,
        string displayName,
        int minimumLength,
        bool requireUppercase = false,
        bool requireLowercase = false,
        bool requireDigit = false,
        bool requireSpecialCharacter = false)
    {
        // A null password becomes empty and outer spaces are dropped first, so " abc " is checked
        // as a length of 3.
        var password = value?.Trim() ?? string.Empty;
        // No check stops the others, so a single call can add up to five messages for one
        // property.
        var isValid = true;

        if (password.Length < minimumLength)
        {
            AddError(propertyName, string.Format(Messages.PasswordTooShort, displayName, minimumLength));
            isValid = false;
        }

        if (requireUppercase && !password.Any(char.IsUpper))
        {
            AddError(propertyName, string.Format(Messages.PasswordRequiresUppercase, displayName));
            isValid = false;
        }

        if (requireLowercase && !password.Any(char.IsLower))
        {
            AddError(propertyName, string.Format(Messages.PasswordRequiresLowercase, displayName));
            isValid = false;
        }

        if (requireDigit && !password.Any(char.IsDigit))
        {
            AddError(propertyName, string.Format(Messages.PasswordRequiresDigit, displayName));
            isValid = false;
        }

        // All is true on an empty string, so an empty password also fails this check when it is
        // required. Any character that is not a letter or digit, such as "!", counts as special.
        if (requireSpecialCharacter && password.All(char.IsLetterOrDigit))
        {
            AddError(propertyName, string.Format(Messages.PasswordRequiresSpecialCharacter, displayName));
            isValid = false;
        }

        return Task.FromResult(isValid);
    }

    public Task<bool> IsSelected(object value, string propertyName, string displayName)
    {
        // Any value whose text is "0" fails here, including the string "0" and zero of any numeric
        // type.
        if (value == null || value.ToString() == "0")
        {
            AddError(propertyName, Messages.IsSelected + displayName);
            return Task.FromResult(false);
        }

        // The text of Guid.Empty is zeros with dashes, not "0", so the test above does not catch
        // it.
        if (value is Guid guidValue && guidValue == Guid.Empty)
        {
            AddError(propertyName, Messages.IsSelected + displayName);
            return Task.FromResult(false);
        }

        if (value is int intValue && intValue == 0)
        {
            AddError(propertyName, Messages.IsSelected + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    private void AddError(string propertyName, string message)
    {
        // Arrays cannot grow, so the existing messages are copied to a list, extended and stored
        // back. A repeated message is stored again.
        if (Errors.ContainsKey(propertyName))
        {
            var existingErrors = Errors[propertyName].ToList();
            existingErrors.Add(message);
            Errors[propertyName] = existingErrors.ToArray();
        }
        else
        {
            Errors.Add(propertyName, [message]);
        }
    }


    public Task<bool> MoreThanZero(object value, string propertyName, string displayName)
    {
        if (value == null)
        {
            AddError(propertyName, Messages.IsRequired + " " + displayName);
            return Task.FromResult(false);
        }

        // Text that does not parse fails the same way as zero or a negative number. For example,
        // "5" passes, while "0", "-2" and "abc" fail.
        var result = decimal.TryParse(value.ToString(), out var amount);
        if (!result || amount <= 0)
        {
            AddError(propertyName, Messages.MoreThanZero + " " + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task<bool> ZeroOrMore(object value, string propertyName, string displayName)
    {
        if (value == null)
        {
            AddError(propertyName, Messages.IsRequired + " " + displayName);
            return Task.FromResult(false);
        }

        var result = decimal.TryParse(value.ToString(), out var amount);
        // Unlike MoreThanZero, zero passes here. Only negative or unparsable values fail.
        if (!result || amount < 0)
        {
            AddError(propertyName, Messages.ZeroOrMore + " " + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task<bool> IsEmail(string value, string propertyName, string displayName)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            AddError(propertyName, Messages.IsRequired + displayName);
            return Task.FromResult(false);
        }

        // Checking the address format is left to EmailHelper.IsValid. This failure adds its
        // message without displayName.
        if (!EmailHelper.IsValid(value))
        {
            AddError(propertyName, Messages.EmailNotValid);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task<bool> TrueDate(object value, string propertyName, string displayName)
    {
        if (value == null)
        {
            AddError(propertyName, Messages.IsRequired + " " + displayName);
            return Task.FromResult(false);
        }

        var resultDateTime = DateTime.TryParse(value.ToString(), out var date);
        // Only years 1901 through 2099 pass. A date in 1900 or 2100 fails, and so does an unparsed
        // default date in year 1.
        if (!resultDateTime || date.Year <= 1900 || date.Year >= 2100)
        {
            AddError(propertyName, Messages.TrueDate + " " + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task<bool> TrueIntRange(object value, string propertyName, string displayName, int minValue = 0,
        int maxValue = 100)
    {
        if (value == null)
        {
            AddError(propertyName, Messages.IsRequired + " " + displayName);
            return Task.FromResult(false);
        }

        // The bounds are inclusive. With the defaults, 0 and 100 pass and 101 fails. Decimal text
        // such as "2.5" fails int parsing. Out-of-range values get the IsRequired message.
        var result = int.TryParse(value.ToString(), out var number);
        if (!result || number < minValue || number > maxValue)
        {
            AddError(propertyName, Messages.IsRequired + " " + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }

    public Task<bool> MoreThanOne(object value, string propertyName, string displayName)
    {
        if (value == null)
        {
            AddError(propertyName, Messages.IsRequired + " " + displayName);
            return Task.FromResult(false);
        }

        var result = decimal.TryParse(value.ToString(), out var quantity);
        // The quantity must be greater than 1, so 1 fails and 2 passes. Text that does not parse
        // fails too.
        if (!result || quantity <= 1)
        {
            AddError(propertyName, Messages.MoreThanOne + " " + displayName);
            return Task.FromResult(false);
        }

        return Task.FromResult(true);
    }
}

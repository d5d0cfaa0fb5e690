using System.Globalization;

namespace IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper
{
    /// <summary>Builds the text of a touch-screen keypad entry one key at a time.</summary>
    public static class NumericScreenHelper
    {
        /// <summary>"C" clears, "<" removes the last character, "." is kept once when decimals are allowed; digits are appended.</summary>
        public static string AddNewInput(string current, string input, bool allowDecimal)
        {
            current ??= string.Empty;
            if (input == "C") return string.Empty;
            if (input == "<") return current.Length > 0 ? current[..^1] : current;
            if (input == ".") return allowDecimal && !current.Contains('.') ? current + input : current;
            return input != null && input.All(char.IsDigit) ? current + input : current;
        }

        public static decimal ConvertToDecimal(string text) =>
            decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out var value) ? value : 0;

        public static int ConvertToInt(string text) =>
            int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) ? value : 0;
    }

    /// <summary>Builds a text entry (a password) from a touch-screen keypad, up to a maximum length.</summary>
    public static class StringScreenHelper
    {
        public static string AddNewInput(string current, string input, int maxLength)
        {
            current ??= string.Empty;
            if (input == "C") return string.Empty;
            if (input == "<") return current.Length > 0 ? current[..^1] : current;
            return input != null && current.Length + input.Length <= maxLength ? current + input : current;
        }
    }
}

using System.Text.RegularExpressions;
namespace IxdaLor.ERP.Core.Helpers
{
    public static class EmailHelper
    {
        private static readonly Regex Pattern = new Regex(
            @"^[^@\s]+@[^@\s.]+(\.[^@\s.]+)+$",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        /// <summary>
        /// Null or blank input is rejected before matching, and surrounding spaces are trimmed
        /// first.
        /// </summary>
        public static bool IsValid(string email)
            => !string.IsNullOrWhiteSpace(email) && Pattern.IsMatch(email.Trim());
    }
}

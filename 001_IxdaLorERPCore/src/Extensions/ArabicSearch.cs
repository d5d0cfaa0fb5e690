using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace IxdaLor.ERP.Core.Extensions;

/// <summary>
/// Arabic-friendly text normalization for search boxes.
/// Handles the common variations users cannot type consistently:
///   Alef variants (أ إ آ → ا), Ya/Alefmaqsura (ى → ي), Ta marbuta (ة → ه),
///   Waw/Hamza (ؤ → و, ئ → ي), plus diacritics (tashkeel) and tatweel removal.
/// Search is also whitespace-/punctuation-insensitive and case-insensitive.
/// </summary>
public static class ArabicSearch
{
    /// <summary>
    /// Normalizes a string so that visually-different but equivalent forms compare equal.
    /// Null/whitespace input collapses to an empty string.
    /// </summary>
    public static string Normalize(string? text)
    {
        // Blank input returns "", and Matches treats that as an empty term.
        if (string.IsNullOrWhiteSpace(text))
        {
            return string.Empty;
        }

        var sb = new StringBuilder(text.Length);

        // Lower-casing comes before the letter mapping, so Latin case is ignored while Arabic
        // letters are unchanged.
        foreach (var raw in text.Trim().ToLowerInvariant())
        {
            var c = raw;

            switch (c)
            {
                // Tatweel (kashida) - elongation character, drop it.
                case 'ـ':
                    // Tatweel is a modifier letter, not a mark, so the category check below would
                    // keep it. It is dropped explicitly here.
                    continue;

                // Alef family -> plain alef (ا).
                case 'آ' or 'أ' or 'إ' or 'ٱ':
                    c = 'ا';
                    break;

                // Ta marbuta -> Ha (common substitution for loosely-typed names).
                case 'ة':
                    c = 'ه';
                    break;

                // Alef maqsura -> Ya.
                case 'ى':
                    c = 'ي';
                    break;

                // Hamza-carrying waw / ya collapse to their base letters.
                case 'ؤ':
                    c = 'و';
                    break;
                case 'ئ':
                    c = 'ي';
                    break;
            }

            // Drop diacritics (tashkeel / tanween / harakat) and invisible
            // format characters.
            var category = CharUnicodeInfo.GetUnicodeCategory(c);
            // Runs after the mapping, so the replacement letters are checked as well.
            if (category == UnicodeCategory.NonSpacingMark || category == UnicodeCategory.Format)
            {
                continue;
            }

            // Punctuation and symbols don't carry search intent; turn them into
            // single spaces so that "تاج، 78" matches "تاج 78".
            if (char.IsPunctuation(c) || char.IsSymbol(c))
            {
                // Can leave runs of spaces, for example "، " becomes two spaces. These are
                // collapsed below.
                sb.Append(' ');
                continue;
            }

            sb.Append(char.IsWhiteSpace(c) ? ' ' : c);
        }

        // Collapsing and trimming leaves exactly one space between tokens, which Matches depends
        // on when it splits.
        return Regex.Replace(sb.ToString(), @"\s+", " ").Trim();
    }

    /// <summary>
    /// An empty term matches everything. An empty index matches nothing. Each token is a plain
    /// substring check, so "ذه" matches "ذهب".
    /// </summary>
    public static bool Matches(string searchIndex, string? term)
    {
        var normalizedTerm = Normalize(term);
        if (normalizedTerm.Length == 0)
        {
            return true;
        }

        var index = Normalize(searchIndex);
        if (index.Length == 0)
        {
            return false;
        }

        // Multi-word queries act as AND search: "تاج ذهب" must contain both tokens.
        return normalizedTerm
            .Split(' ', StringSplitOptions.RemoveEmptyEntries)
            .All(token => index.Contains(token, StringComparison.Ordinal));
    }
}

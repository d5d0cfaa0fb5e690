/*
 * Turns loosely typed date text into a DateTime and produces the strings the date box displays.
 * TryParse trims the text and converts Arabic-Indic digits. It then tries keywords, signed day
 * offsets, day-first numeric forms and finally ordinary culture parsing, and the first that
 * succeeds wins. All relative forms resolve against the today argument supplied by the caller.
 * Format, DayName and Describe render a date with a fixed pattern and translated day and month
 * names.
 */
using System;
using System.Globalization;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Controls.DateInput;

/// <summary>
/// Parses dates typed by engineers who rarely write a date like a .NET
/// DateTime. "5" means the 5th of this month, "5/3" the 5th of March, "5/3/26"
/// the year 2026, "+3"/"-3" shifts from today, and Arabic or English keywords
/// such as "اليوم"/"امس"/"today" work too, all on any keyboard layout.
/// </summary>
public static class SmartDateParser
{
    /// <summary>
    /// Formatting with the invariant culture keeps "/" as the separator whatever the user's locale.
    /// TryNumeric reads this day-first pattern back.
    /// </summary>
    public const string DisplayFormat = "dd/MM/yyyy";

    /// <summary>The canonical text for a date, kept identical everywhere.</summary>
    public static string Format(DateTime date) => date.ToString(DisplayFormat, CultureInfo.InvariantCulture);

    /// <summary>Weekday names from the translation source, Sunday first.</summary>
    private static readonly string[] DayNames =
        [
            Localization.TranslationSource.Instance["DayNameSunday"], Localization.TranslationSource.Instance["DayNameMonday"], Localization.TranslationSource.Instance["DayNameTuesday"], Localization.TranslationSource.Instance["DayNameWednesday"], Localization.TranslationSource.Instance["DayNameThursday"], Localization.TranslationSource.Instance["DayNameFriday"], Localization.TranslationSource.Instance["DayNameSaturday"],
        ];
    /// <summary>
    /// Both arrays are filled once, when the class is first used, so they hold the translations
    /// current at that moment. MonthNames follows DateTime.Month minus one; DayNames follows
    /// DayOfWeek's Sunday-first numbering.
    /// </summary>
    private static readonly string[] MonthNames =
        [
            Localization.TranslationSource.Instance["MonthNameJanuary"], Localization.TranslationSource.Instance["MonthNameFebruary"], Localization.TranslationSource.Instance["MonthNameMarch"], Localization.TranslationSource.Instance["MonthNameApril"], Localization.TranslationSource.Instance["MonthNameMay"], Localization.TranslationSource.Instance["MonthNameJune"], Localization.TranslationSource.Instance["MonthNameJuly"], Localization.TranslationSource.Instance["MonthNameAugust"], Localization.TranslationSource.Instance["MonthNameSeptember"], Localization.TranslationSource.Instance["MonthNameOctober"], Localization.TranslationSource.Instance["MonthNameNovember"], Localization.TranslationSource.Instance["MonthNameDecember"],
        ];

    /// <summary>Locale weekday name, computed rather than entered.</summary>
    public static string DayName(DateTime date) => DayNames[(int)date.DayOfWeek];

    /// <summary>Localized sentence used for the hover tooltip.</summary>
    public static string Describe(DateTime date)
    {
        // For 05/03/2026 this gives the Thursday name, 5, the March name and 2026. MonthNames is
        // indexed from zero, hence Month - 1.
        return $"{DayName(date)} {date.Day} {MonthNames[date.Month - 1]} {date.Year}";
    }

    /// <summary>
    /// Locale sentence for a span, decided by count rather than by letting
    /// the argument land in the middle of a template.
    /// </summary>
    public static string DurationText(int days)
    {
        // 1 and 2 have their own phrases, 3 to 10 use the few-days format, and 11 and up use the
        // many-days format. Zero or negative counts fall through to the one-day phrase.
        if (days > 0)
            return days switch
            {
                1 => Localization.TranslationSource.Instance["DurationOneDay"],
                2 => Localization.TranslationSource.Instance["DurationTwoDays"],
                <= 10 => string.Format(Localization.TranslationSource.Instance["DurationDaysFewFormat"], days),
                _ => string.Format(Localization.TranslationSource.Instance["DurationDaysManyFormat"], days),
            };
        return Localization.TranslationSource.Instance["DurationOneDay"];
    }

    /// <summary>
    /// Converts Arabic-Indic digits (٠-٩) and Extended Arabic-Indic digits
    /// (۰-۹) to ASCII, so the Arabic keyboard types ordinary dates.
    /// </summary>
    private static string ToLatinDigits(string value)
    {
        var output = new System.Text.StringBuilder(value.Length);
        foreach (var c in value)
        {
            // Each digit block is contiguous, so subtracting the block's zero gives the digit
            // value: '٥' sits 5 above '٠' and becomes '5'. Other characters pass through
            // unchanged.
            if (c is >= '\u0660' and <= '\u0669') output.Append((char)('0' + (c - '\u0660')));
            else if (c is >= '\u06F0' and <= '\u06F9') output.Append((char)('0' + (c - '\u06F0')));
            else output.Append(c);
        }
        return output.ToString();
    }

    public static bool TryParse(string? text, DateTime today, out DateTime result)
    {
        result = default;
        // Null or blank text fails, with result left at default.
        if (string.IsNullOrWhiteSpace(text)) return false;

        var t = ToLatinDigits(text.Trim());
        // TryOffset must run before TryNumeric, because TryNumeric treats '-' as a separator and
        // would read "-7" as the 7th of this month. Culture parsing comes last so the day-first
        // numeric forms win over the locale's field order. The invariant pass catches text the
        // current culture rejects, such as English month names under another locale.
        return TryKeyword(t, today, out result)
               || TryOffset(t, today, out result)
               || TryNumeric(t, today, out result)
               || DateTime.TryParse(t, CultureInfo.CurrentCulture, DateTimeStyles.None, out result)
               || DateTime.TryParse(t, CultureInfo.InvariantCulture, DateTimeStyles.None, out result);
    }

    private static bool TryKeyword(string input, DateTime today, out DateTime result)
    {
        result = default;
        // Case labels must be written in NormalizeWord's output form, in lower case with plain
        // alef and ه in place of ة, or they can never match.
        switch (NormalizeWord(input))
        {
            case "اليوم":
            case "today":
            case "ليوم":
            case "t":
                result = today;
                return true;
            case "الامس":
            case "امس":
            case "yesterday":
            case "y":
                result = today.AddDays(-1);
                return true;
            case "الغد":
            case "بكره":
            case "غدا":
            case "tomorrow":
                result = today.AddDays(1);
                return true;
            case "اول الشهر":
            case "بدايه الشهر":
                result = new DateTime(today.Year, today.Month, 1);
                return true;
            case "اخر الشهر":
            case "نهايه الشهر":
                result = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month));
                return true;
            case "اول السنه":
            case "بدايه السنه":
                result = new DateTime(today.Year, 1, 1);
                return true;
            case "اخر السنه":
            case "نهايه السنه":
                result = new DateTime(today.Year, 12, 31);
                return true;
            default:
                return false;
        }
    }

    /// <summary>
    /// Folds Arabic diacritics and the worst alef/ta-marbuta/ya variants so
    /// "أمس", "إمس" and " امس " all match the same keyword.
    /// </summary>
    private static string NormalizeWord(string input)
    {
        var output = new System.Text.StringBuilder(input.Length);
        // Lower-casing first lets "TODAY" and "Today" match the "today" label.
        foreach (var raw in input.ToLowerInvariant())
        {
            switch (raw)
            {
                case 'ً' or 'ٌ' or 'ٍ' or 'َ' or 'ُ' or 'ِ' or 'ّ' or 'ْ':
                    continue;
                case 'آ' or 'أ' or 'إ' or 'ٱ':
                    output.Append('ا');
                    continue;
                case 'ة':
                    output.Append('ه');
                    continue;
                case 'ى':
                    output.Append('ي');
                    continue;
            }
            output.Append(raw);
        }

        // Runs of spaces collapse to one and the ends are trimmed, so "  اول   الشهر " matches the
        // two-word label.
        return string.Join(' ', output.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries));
    }

    private static bool TryOffset(string input, DateTime today, out DateTime result)
    {
        result = default;
        // Needs a sign and at least one more character, so "+" alone or "5" fails here and moves
        // on.
        if (input.Length < 2 || (input[0] != '+' && input[0] != '-')) return false;
        var number = input[1..];
        // Only plain digits may follow the sign, up to 3650 days either way; int.TryParse also
        // rejects digit runs too long for an int. On 10/06/2026, "+3" gives 13/06/2026.
        if (!number.All(char.IsDigit) || !int.TryParse(number, out var days) || days > 3650) return false;
        result = input[0] == '+' ? today.AddDays(days) : today.AddDays(-days);
        return true;
    }

    private static bool TryNumeric(string input, DateTime today, out DateTime result)
    {
        result = default;
        // Treat alternative separators the field is allowed to receive as '/'.
        var normalized = new string(input.Select(c => c is ' ' or ',' or '-' or '.' or '\\' or '،' ? '/' : c).ToArray());
        // Empty entries are dropped, so "5//3" reads like "5/3". More than three parts, or any
        // part that isn't all digits, fails.
        var parts = normalized.Split('/', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length == 0 || parts.Length > 3) return false;
        if (parts.Any(p => !p.All(char.IsDigit))) return false;

        if (parts.Length == 1)
        {
            var digits = parts[0];
            // A lone number is split by length: 1–2 digits are a day of this month, 4 are ddMM
            // this year, 6 are ddMMyy and 8 are ddMMyyyy. So "05032026" is 5 March 2026, while 3,
            // 5, 7 or more than 8 digits fail.
            return digits.Length switch
            {
                1 or 2 => Build(int.Parse(digits), today.Month, today.Year, out result),
                4 => Build(Slice(digits, 0, 2), Slice(digits, 2, 2), today.Year, out result),
                6 => Build(Slice(digits, 0, 2), Slice(digits, 2, 2), Slice(digits, 4, 2), out result),
                8 => Build(Slice(digits, 0, 2), Slice(digits, 2, 2), Slice(digits, 4, 4), out result),
                _ => false,
            };
        }

        // Guards the int.Parse calls below against parts too long for an int.
        if (parts.Any(p => !int.TryParse(p, out _))) return false;
        // Always day first: "3/5" is 3 May of today's year.
        if (parts.Length == 2) return Build(int.Parse(parts[0]), int.Parse(parts[1]), today.Year, out result);
        return Build(int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]), out result);
    }

    private static int Slice(string value, int start, int length) => int.Parse(value.Substring(start, length));

    private static bool Build(int day, int month, int year, out DateTime result)
    {
        result = default;
        // Two-digit years pivot at 80, so "79" becomes 2079 and "80" becomes 1980. A three-digit
        // year is left as it is and fails the range check.
        if (year < 100) year += year < 80 ? 2000 : 1900;
        if (year < 1900 || year > 2999 || month < 1 || month > 12) return false;
        // Checking the day against the month's length turns "31/02" into a failed parse rather
        // than an exception from the DateTime constructor.
        if (day < 1 || day > DateTime.DaysInMonth(year, month)) return false;

        result = new DateTime(year, month, day);
        return true;
    }
}

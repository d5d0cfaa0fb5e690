using System.Collections;
using System.Globalization;
using IxdaLor.ERP.Wpf.Helpers.PageTitles;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.Helpers.Help
{
    /// <summary>A screen help videos can be assigned to: its view key, title and how many videos it has.</summary>
    public class HelpScreenOption
    {
        public string Key { get; init; }
        public string Title { get; init; }
        public int VideoCount { get; init; }
    }

    /// <summary>The screens of the menu (the page-title keys) plus the login window.</summary>
    public static class HelpScreenCatalog
    {
        public static string TitleOf(string key)
        {
            if (string.IsNullOrWhiteSpace(key)) return string.Empty;
            return CommonRes.ResourceManager.GetString(key, TranslationSource.Instance.Culture) ?? key;
        }

        public static IEnumerable<HelpScreenOption> Load(IDictionary<string, int> counts)
        {
            var keys = new SortedSet<string>(StringComparer.OrdinalIgnoreCase) { "Login" };
            var set = CommonRes.ResourceManager.GetResourceSet(CultureInfo.InvariantCulture, true, true);
            if (set != null)
                foreach (DictionaryEntry entry in set) keys.Add((string)entry.Key);
            keys.UnionWith(counts.Keys);
            return keys.Select(k => new HelpScreenOption { Key = k, Title = TitleOf(k), VideoCount = counts.TryGetValue(k, out var n) ? n : 0 })
                .OrderBy(s => s.Title, StringComparer.CurrentCulture);
        }
    }
}

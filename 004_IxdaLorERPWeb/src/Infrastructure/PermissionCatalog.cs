using System.Collections.Generic;
using IxdaLor.ERP.Core;

namespace IxdaLor.ERP.Web.Infrastructure
{
    /// <summary>
    /// One place that defines how every <see cref="EnumPermission"/> member is
    /// presented (group + Arabic action) and that lists them in a stable
    /// order. The name parsing below is intentionally conservative — anything
    /// that doesn't match a known verb lands in a generic group — so new
    /// permissions added to the enum are visible immediately with no UI edit.
    /// </summary>
    public static class PermissionCatalog
    {
        /// <summary>
        /// Prefixes are tried in this order and the first match wins, so a longer verb must come
        /// before any shorter verb that is its prefix.
        /// </summary>
        private static readonly (string Verb, string Action)[] Verbs =
        [
            ("View", "عرض"),
            ("Add", "إضافة"),
            ("Edit", "تعديل"),
            ("Delete", "حذف"),
        ];

        /// <summary>
        /// Groups items by entity title and sorts groups by title with the default string
        /// comparison; inside a group, items keep enum declaration order.
        /// </summary>
        private static List<PermissionGroup> Build()
        {
            var groups = new Dictionary<string, List<PermissionItem>>();

            foreach (var name in Enum.GetNames<EnumPermission>())
            {
                var (group, display) = Describe(name);
                if (!groups.TryGetValue(group, out var items))
                    groups[group] = items = [];
                items.Add(new PermissionItem(name, display));
            }

            return groups
                .OrderBy(g => g.Key)
                .Select(g => new PermissionGroup(g.Key, g.Value))
                .ToList();
        }

        private static (string Group, string Display) Describe(string name)
        {
            foreach (var (verb, action) in Verbs)
            {
                // The length check keeps a name that is only the verb, such as "View", from giving
                // an empty entity; it falls through to the general group.
                if (name.StartsWith(verb, StringComparison.Ordinal) && name.Length > verb.Length)
                {
                    var entity = name[verb.Length..];
                    // For example "EditUser" gives group "User" and display "تعديل User".
                    return (Prettify(entity), $"{action} {Prettify(entity)}");
                }
            }
            // Names without a known verb go to one shared general group under their prettified
            // name.
            return ("عام", Prettify(name));
        }

        /// <summary>Split a PascalCase token into space separated words ("ViewTree" → "View Tree").</summary>
        private static string Prettify(string s)
        {
            var chars = new List<char>(s.Length + 4);
            for (var i = 0; i < s.Length; i++)
            {
                // A space goes only before an upper-case letter following a non-upper one, so runs
                // of capitals stay together: "ViewHTMLPage" gives "View HTMLPage".
                if (i > 0 && char.IsUpper(s[i]) && !char.IsUpper(s[i - 1]))
                    chars.Add(' ');
                chars.Add(s[i]);
            }
            return new string([.. chars]);
        }

        /// <summary>
        /// Built once in static initialization from the enum names, so the list does not change
        /// while the app runs.
        /// </summary>
        public static IReadOnlyList<PermissionGroup> All { get; } = Build();
        /// <summary>
        /// The set of raw enum names; lookups are case-sensitive.
        /// </summary>
        public static IReadOnlySet<string> AllNames { get; } =
            new HashSet<string>(Enum.GetNames<EnumPermission>());

        public sealed record PermissionItem(string Name, string Display);
        public sealed record PermissionGroup(string Title, List<PermissionItem> Items);
    }
}

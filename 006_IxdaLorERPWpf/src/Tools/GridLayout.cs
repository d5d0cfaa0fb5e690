using System.Windows.Data;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Windows;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf.Tools
{
    /// <summary>
    /// Exposes grid-based user tools (e.g. grid show/hide columns) to other classes
    /// </summary>
    public static class GridLayout
    {
        /// <summary>
        /// Has effect only on a DataGrid and is ignored on other elements.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.RegisterAttached(
           "IsEnabled",
           typeof(bool),
           typeof(GridLayout),
           new UIPropertyMetadata(false, OnIsEnabledChanged));

        /// <summary>
        /// Explicit profile key; when set it replaces the key derived from the owner and grid name.
        /// </summary>
        public static readonly DependencyProperty KeyProperty = DependencyProperty.RegisterAttached(
            "Key",
            typeof(string),
            typeof(GridLayout),
            new UIPropertyMetadata(""));

        /// <summary>
        /// Keep this grid's authored column-resize setting instead of enabling
        /// user column resizing when the layout loads.
        /// </summary>
        public static readonly DependencyProperty KeepFixedColumnsProperty = DependencyProperty.RegisterAttached(
            "KeepFixedColumns",
            typeof(bool),
            typeof(GridLayout),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Marks a column as out of the layout tools' view entirely.
        /// </summary>
        public static readonly DependencyProperty ExcludedProperty = DependencyProperty.RegisterAttached(
            "Excluded",
            typeof(bool),
            typeof(GridLayout),
            new UIPropertyMetadata(false));

        // Weakly keyed, so per-grid state vanishes with its grid.
        private static readonly ConditionalWeakTable<DataGrid, GridState> States = new();

        /// <summary>
        /// Held in one static field so AddHandler and RemoveHandler always get the same delegate.
        /// </summary>
        private static readonly DragCompletedEventHandler ColumnResized = Grid_ColumnResized;

        private sealed class GridState
        {
            public bool Applied;
            public string ProfileKey = "";
            public Dictionary<DataGridColumn, string> Ids = new();

            /// <summary>
            /// Authored visibility + width per column — what "default" means
            /// </summary>
            public Dictionary<string, (bool Visible, string Width)> Defaults = new(StringComparer.Ordinal);

            /// <summary>
            /// Last serialized profile.
            /// </summary>
            public string LastSavedJson = "";
        }

        /// <summary>
        /// A column whose saved state differs from its default.
        /// </summary>
        private sealed class ColumnEntry
        {
            /// <summary>
            /// Short JSON names with nulls omitted keep stored entries small, e.g.
            /// {"w":"Pixel:120"}.
            /// </summary>
            [JsonPropertyName("h")]
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public bool? Hidden { get; set; }

            [JsonPropertyName("w")]
            [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
            public string? Width { get; set; }
        }

        #region DependencyProperty helpers
        public static bool GetIsEnabled(DependencyObject o)
        {
            return (bool)o.GetValue(IsEnabledProperty);
        }

        public static void SetIsEnabled(DependencyObject o, bool v)
        {
            o.SetValue(IsEnabledProperty, v);
        }

        public static string GetKey(DependencyObject o)
        {
            return (string)o.GetValue(KeyProperty);
        }

        public static void SetKey(DependencyObject o, string v)
        {
            o.SetValue(KeyProperty, v);
        }

        public static bool GetKeepFixedColumns(DependencyObject o)
        {
            return (bool)o.GetValue(KeepFixedColumnsProperty);
        }

        public static void SetKeepFixedColumns(DependencyObject o, bool v)
        {
            o.SetValue(KeepFixedColumnsProperty, v);
        }

        public static bool GetExcluded(DependencyObject o)
        {
            return (bool)o.GetValue(ExcludedProperty);
        }

        public static void SetExcluded(DependencyObject o, bool v)
        {
            o.SetValue(ExcludedProperty, v);
        }
        #endregion

        private static void OnIsEnabledChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is not DataGrid dataGrid) return;

            if ((bool)e.NewValue)
            {
                dataGrid.Loaded   += Grid_Loaded;
                dataGrid.Unloaded += Grid_Unloaded;
                dataGrid.PreviewMouseRightButtonUp += Grid_PreviewMouseRightButtonUp;
                // Passing true also receives DragCompleted events that are already marked handled.
                dataGrid.AddHandler(Thumb.DragCompletedEvent, ColumnResized, true);
            }
            else
            {
                dataGrid.Loaded   -= Grid_Loaded;
                dataGrid.Unloaded -= Grid_Unloaded;
                dataGrid.PreviewMouseRightButtonUp -= Grid_PreviewMouseRightButtonUp;
                dataGrid.RemoveHandler(Thumb.DragCompletedEvent, ColumnResized);
                // Dropping the state clears Applied, so re-enabling the tool re-indexes the
                // columns and re-captures their defaults.
                States.Remove(dataGrid);
            }
        }
        /// <summary>
        /// Loaded fires each time the grid re-enters the tree. Column indexing and defaults are
        /// captured once, but the profile is re-read and applied on every load.
        /// </summary>
        private static void Grid_Loaded(object sender, RoutedEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            GridState state = GetOrCreateState(grid);

            // By-design no-op — leave Applied unset so the next Load tries again.
            if (grid.Columns.Count == 0) return;

            if (!state.Applied)
            {
                state.Applied = true;

                // Only the first application turns on user column resizing, and only when
                // KeepFixedColumns is false.
                if (!GetKeepFixedColumns(grid))
                    grid.CanUserResizeColumns = true;

                // The key is fixed at first load, so later moves in the tree do not change which
                // profile this grid uses.
                state.ProfileKey = BuildProfileKey(grid);
                IndexColumns(grid, state);

                // Authored visibility + width per column — what "default" means.
                foreach (KeyValuePair<DataGridColumn, string> pair in state.Ids)
                    state.Defaults[pair.Value] = (pair.Key.Visibility == Visibility.Visible,
                        SerializeWidth(pair.Key.Width));
            }

            string? json = ReadProfile(state.ProfileKey);
            // A missing profile becomes "" so that Save, finding nothing to store, compares equal
            // and issues no delete.
            state.LastSavedJson = json ?? "";
            Apply(grid, state, json);
        }
        /// <summary>
        /// Drag-handle release. Save only when the drag came from a column header.
        /// </summary>
        private static void Grid_ColumnResized(object sender, DragCompletedEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            // Other thumbs, such as a scrollbar's, also raise DragCompleted. Only drags inside a
            // column header count as resizes.
            if (FindAncestor<DataGridColumnHeader>(e.OriginalSource as DependencyObject) == null) return;
            // Before the first apply there are no ids or defaults, so a save would store an empty
            // layout.
            if (States.TryGetValue(grid, out GridState? state) && state.Applied) Save(grid, state);
        }
        private static void Grid_Unloaded(object sender, RoutedEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            if (States.TryGetValue(grid, out GridState? state) && state.Applied) Save(grid, state);
        }
        /// <summary>
        /// Get or create the per-grid layout state
        /// </summary>
        /// <param name="grid">grid</param>
        /// <returns></returns>
        private static GridState GetOrCreateState(DataGrid grid)
        {
            return States.GetValue(grid, _ => new GridState());
        }

        /// <summary>
        /// Generates, stores and assigns stable ids to all columns which are bound to
        /// something and are not excluded.
        /// </summary>
        /// <param name="grid"></param>
        /// <param name="state"></param>
        private static void IndexColumns(DataGrid grid, GridState state)
        {
            // Columns are visited in collection order. The first column with an id keeps it, and
            // later duplicates get "#2", "#3" and so on, skipping any suffix that is already
            // taken.
            state.Ids.Clear();                                  
            HashSet<string> used = new(StringComparer.Ordinal);

            foreach (DataGridColumn column in grid.Columns)
            {
                if (GetExcluded(column)) continue;

                string? id = ResolveColumnId(column);
                // Columns with no usable id are neither saved nor listed in the menu.
                if (string.IsNullOrEmpty(id)) continue;

                if (!used.Add(id))
                {
                    int n = 2;
                    while (!used.Add(id + "#" + n)) n++;
                    id = id + "#" + n;
                }
                state.Ids[column] = id;
            }
        }

        /// <summary>
        /// Returns the column's Name, else the binding path, else the header text.
        /// </summary>
        private static string? ResolveColumnId(DataGridColumn column)
        {
            string? name = DataGridUtil.GetName(column);           // Name
            if (!string.IsNullOrWhiteSpace(name)) return name;      

            // The "b:" and "h:" prefixes keep a binding path or header text from colliding with a
            // Name of the same text.
            if (column is DataGridBoundColumn b && b.Binding is Binding binding && !string.IsNullOrWhiteSpace(binding.Path?.Path))
                return "b:" + binding.Path.Path;

            // Only string headers count. The header is trimmed, so " Qty " and "Qty" give the same
            // id.
            if (column.Header is string header && !string.IsNullOrWhiteSpace(header))
                return "h:" + header.Trim();

            return null;
        }

        private static string BuildProfileKey(DataGrid grid)
        {
            string explicitKey = GetKey(grid);
            // An explicit key is used as given and is not passed through Truncate.
            if (!string.IsNullOrWhiteSpace(explicitKey)) return KeyPrefix + explicitKey;

            string owner = FindOwnerName(grid);
            // For example, "gl.CustomerView.OrdersGrid": the nearest owner's type name plus the
            // grid's Name.
            if (!string.IsNullOrWhiteSpace(grid.Name))
                return Truncate(KeyPrefix + owner + "." + grid.Name);

            // An unnamed grid is keyed by its position in the visual tree, so moving it there
            // changes the key and the saved layout is no longer found.
            return Truncate(KeyPrefix + owner + "#" + StructuralHash(grid));
        }

        private static string FindOwnerName(DependencyObject element)
        {
            // This stops at the nearest Window, UserControl or Page. With none, the grid's own
            // type name is used.
            for (DependencyObject? cur = element; cur != null; cur = VisualTreeHelper.GetParent(cur))
                if (cur is Window or UserControl or Page) return cur.GetType().Name;
            return element.GetType().Name;
        }

        private static string StructuralHash(DependencyObject element)
        {
            StringBuilder sb = new();
            // This builds a path from the grid upward, with each step written as type name plus
            // child index, e.g. "DataGrid0/Grid1/". The owner itself is included as the last step.
            for (DependencyObject? cur = element; cur != null; cur = VisualTreeHelper.GetParent(cur))
            {
                DependencyObject? parent = VisualTreeHelper.GetParent(cur);
                int index = 0;
                if (parent != null)
                {
                    int n = VisualTreeHelper.GetChildrenCount(parent);
                    for (int i = 0; i < n; i++)
                        if (ReferenceEquals(VisualTreeHelper.GetChild(parent, i), cur)) { index = i; break; }
                }

                sb.Append(cur.GetType().Name).Append(index).Append('/');
                if (cur is Window or UserControl or Page) break;
            }

            uint h = 2166136261;                                // FNV-1a, stable across runs (no salted GetHashCode)
            string path = sb.ToString();
            // This hashes UTF-16 chars, not bytes. uint multiplication wraps, and "x8" gives 8
            // lowercase hex digits.
            for (int i = 0; i < path.Length; i++) h = (h ^ path[i]) * 16777619u;
            return h.ToString("x8", CultureInfo.InvariantCulture);
        }
        private static string Truncate(string key)
        {
            // Keys longer than 200 chars are cut, so two keys that share their first 200 chars
            // share one profile.
            return key.Length <= MaxKeyLength ? key : key.Substring(0, MaxKeyLength);
        }
        /// <summary>
        /// Opens the column menu on a right-click over a column header.
        /// </summary>
        private static void Grid_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            DataGrid grid = (DataGrid)sender;
            if (FindAncestor<DataGridColumnHeader>(e.OriginalSource as DependencyObject) == null) return;   // not over a column header

            GridState state = GetOrCreateState(grid);
            // A right-click before a successful load forces indexing. With no columns, Applied
            // stays false and Ids stays empty.
            if (!state.Applied) Grid_Loaded(grid, new RoutedEventArgs());    
            // Leaving the event unhandled lets the grid's own context menu open.
            if (state.Ids.Count == 0) return;                               // no user tool columns — default menu stands

            e.Handled = true;
            ShowMenu(grid, state);
        }

        /// <summary>
        /// Builds the column visibility menu
        /// </summary>
        private static void ShowMenu(DataGrid grid, GridState state)
        {
            ContextMenu menu = new()
            {
                FlowDirection = FlowDirection.RightToLeft,
                PlacementTarget = grid
            };

            // Don't allow hiding the last visible column
            int visibleCount = state.Ids.Keys.Count(c => c.Visibility == Visibility.Visible);

            foreach (DataGridColumn column in grid.Columns)
            {
                if (!state.Ids.ContainsKey(column)) continue;   // excluded / no stable id

                bool visible = column.Visibility == Visibility.Visible;
                MenuItem item = new()
                {
                    Header = column.Header?.ToString() ?? "—",
                    IsCheckable = true,
                    IsChecked = visible,
                    IsEnabled = !visible || visibleCount > 1
                };

                DataGridColumn target = column;             
                item.Checked   += (_, _) => target.Visibility = Visibility.Visible;
                item.Unchecked += (_, _) => target.Visibility = Visibility.Collapsed;
                menu.Items.Add(item);
            }

            menu.Items.Add(new Separator());
            MenuItem reset = new() { Header = TranslationSource.Instance["ResetGridColumnsMenuItem"] };
                                     
            // Reset saves at once. The Save on Closed then matches LastSavedJson and writes
            // nothing.
            reset.Click += (_, _) => ResetToDefaults(grid, state);
            menu.Items.Add(reset);


            // Commit the new layout when the menu closes.
            menu.Closed += (_, _) => Save(grid, state);

            menu.IsOpen = true;
        }

        /// <summary>
        /// Restores the authored defaults and saves the result.
        /// </summary>
        private static void ResetToDefaults(DataGrid grid, GridState state)
        {
            foreach (KeyValuePair<DataGridColumn, string> pair in state.Ids)
            {
                if (!state.Defaults.TryGetValue(pair.Value, out var d)) continue;
                pair.Key.Visibility = d.Visible ? Visibility.Visible : Visibility.Collapsed;
                var width = DeserializeWidth(d.Width);
                // A stored width that does not parse leaves the column at its current width.
                if (width.HasValue) pair.Key.Width = width.Value;
            }

            Save(grid, state);
        }

        /// <summary>
        /// Applies a stored profile. Missing entries — new upgrade columns, or first run —
        /// keep their authored defaults.
        /// </summary>
        private static void Apply(DataGrid grid, GridState state, string? json)
        {
            // Parse never returns null. Malformed JSON counts as no profile, so every column takes
            // its defaults.
            Dictionary<string, ColumnEntry> profile = Parse(json);

            foreach (KeyValuePair<DataGridColumn, string> pair in state.Ids)
            {
                if (!state.Defaults.TryGetValue(pair.Value, out var d)) continue;
                bool visible = d.Visible;
                string width = d.Width;

                // Profile entries for ids that no longer exist are ignored, and they drop out at
                // the next save.
                if (profile.TryGetValue(pair.Value, out ColumnEntry? e))
                {
                    if (e.Hidden.HasValue) visible = !e.Hidden.Value;
                    if (!string.IsNullOrEmpty(e.Width)) width = e.Width!;
                }

                pair.Key.Visibility = visible ? Visibility.Visible : Visibility.Collapsed;
                var parsedWidth = DeserializeWidth(width);
                if (parsedWidth.HasValue) pair.Key.Width = parsedWidth.Value;
            }

            // If every column ended up hidden, fall back to the authored defaults.
            if (state.Ids.Count > 0 && state.Ids.Keys.All(c => c.Visibility != Visibility.Visible))
                ResetToDefaults(grid, state);
        }

        /// <summary>
        /// Serialize the current layout and persist it only when it changed.
        /// </summary>
        private static void Save(DataGrid grid, GridState state)
        {
            Dictionary<string, ColumnEntry> profile = new(StringComparer.Ordinal);
            foreach (KeyValuePair<DataGridColumn, string> pair in state.Ids)
            {
                if (!state.Defaults.TryGetValue(pair.Value, out var d)) continue;
                bool visible = pair.Key.Visibility == Visibility.Visible;
                string width = SerializeWidth(pair.Key.Width);

                ColumnEntry entry = new();
                // Only differences from the default are kept. For example, default (true,
                // "Star:1") and current hidden at "Pixel:120" store {"h":true,"w":"Pixel:120"}.
                if (visible != d.Visible) entry.Hidden = !visible;
                if (!string.Equals(width, d.Width, StringComparison.Ordinal)) entry.Width = width;
                // A column that matches its default gets no entry at all.
                if (entry.Hidden.HasValue || entry.Width != null) profile[pair.Value] = entry;
            }

            string json = profile.Count == 0 ? "" : JsonSerializer.Serialize(profile);

            // A cleared seed can't revert to "absent": persist EmptyProfile so empty beats the seed.
            string store = json.Length == 0 && HasGlobalSeed(state.ProfileKey) ? EmptyProfile : json;

            if (string.Equals(store, state.LastSavedJson, StringComparison.Ordinal)) return;
            // This is updated before the async write finishes. A failed write is not retried until
            // the layout changes again.
            state.LastSavedJson = store;

            // Without a user or settings service, both calls do nothing, yet LastSavedJson has
            // already moved on.
            if (store.Length == 0) DeleteProfile(state.ProfileKey); else WriteProfile(state.ProfileKey, store);
        }
        private static Dictionary<string, ColumnEntry> Parse(string? json)
        {
            if (string.IsNullOrWhiteSpace(json)) return new Dictionary<string, ColumnEntry>(StringComparer.Ordinal);
            try
            {
                return JsonSerializer.Deserialize<Dictionary<string, ColumnEntry>>(json!) ?? new(StringComparer.Ordinal);
            }
            catch { return new Dictionary<string, ColumnEntry>(StringComparer.Ordinal); }
        }
        private static string SerializeWidth(DataGridLength width)
        {
            return width.UnitType switch
            {
                DataGridLengthUnitType.Pixel => "Pixel:" + width.Value.ToString("F0", CultureInfo.InvariantCulture),
                DataGridLengthUnitType.Star => "Star:" + width.Value.ToString("R", CultureInfo.InvariantCulture),
                _ => width.UnitType.ToString()
            };
        }

        private static DataGridLength? DeserializeWidth(string raw)
        {
            // "Pixel:120" splits to ["Pixel","120"]. Parsing is case-sensitive, and tokens after
            // the second are ignored.
            string[] tokens = raw.Split(':');
            // UnitType must be a defined unit — Enum.TryParse accepts "99" as 99
            if (!Enum.TryParse(tokens[0], out DataGridLengthUnitType unit) || !Enum.IsDefined(unit)) return null;          
            // A unit-only entry such as "Auto" comes back with value 1.
            if (tokens.Length == 1) return new DataGridLength(1, unit);

            // Length must be finite and positive.
            return double.TryParse(tokens[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value)
                && !double.IsNaN(value) && !double.IsInfinity(value) && value > 0
                ? new DataGridLength(value, unit)
                : null;
        }
        // --- storage (settings key/value tables, behind ISettingsService) ---------

        private const string KeyPrefix = "gl.";
        private const int MaxKeyLength = 200;

        // Serialize(profile) never yields this literal, since an empty profile is
        // never serialized, so "{}" is unambiguous.
        private const string EmptyProfile = "{}";

        /// <summary>
        /// Settings service from the application's service provider; null when unavailable.
        /// </summary>
        private static ISettingsService? Settings
        {
            // Any failure while resolving the service counts as unavailable: reads return null and
            // writes are skipped.
            get { try { return ServiceProviderHelper.ServiceProvider?.GetService<ISettingsService>(); } catch { return null; } }
        }

        private static Guid? CurrentUserId
        {
            // Guid.Empty means no signed-in user. Reads then see only the Global seed, and writes
            // are skipped.
            get { try { Guid id = IxdaLor.ERP.Wpf.Service.WpfCurrentUser.Shared.Id; return id == Guid.Empty ? null : id; } catch { return null; } }
        }

        private static bool HasGlobalSeed(string key)
        {
            ISettingsService? s = Settings;
            return s != null && s.TryGet<string>(key, out _, SettingScope.Global, null);
        }

        private static string? ReadProfile(string key)
        {
            ISettingsService? s = Settings;
            if (s == null) return null;
            // The user's own value wins over the Global seed.
            if (CurrentUserId != null && s.TryGet<string>(key, out string? own, SettingScope.User, CurrentUserId)) return own;
            return s.TryGet<string>(key, out string? global, SettingScope.Global, null) ? global : null;
        }

        private static void WriteProfile(string key, string json)
        {
            ISettingsService? s = Settings;
            Guid? owner = CurrentUserId;
            if (s == null || owner == null) return;
            // Post-login writes are User-scoped: one user's resize never leaks to the
            // whole install.
            Forget(s.SetAsync(key, json, SettingScope.User, owner));
        }

        private static void DeleteProfile(string key)
        {
            ISettingsService? s = Settings;
            Guid? owner = CurrentUserId;
            if (s == null || owner == null) return;
            Forget(s.DeleteAsync(key, SettingScope.User, owner));
        }
        private static void Forget(System.Threading.Tasks.Task task)
        {
            // Swallow faults so a failed save can't surface as an unobserved-task exception
            task.ContinueWith(static t => { _ = t.Exception; },
                System.Threading.Tasks.TaskContinuationOptions.OnlyOnFaulted);
        }
        /// <summary>
        /// Helper function to loop upwards till ancestor type matches given type or return null if no match is there
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="start"></param>
        /// <returns></returns>
        private static T? FindAncestor<T>(DependencyObject? start) where T : DependencyObject
        {
            for (DependencyObject? cur = start; cur != null;
                 cur = cur is Visual ? VisualTreeHelper.GetParent(cur) : LogicalTreeHelper.GetParent(cur))
                if (cur is T hit) return hit;
            return null;
        }
    }
}

/*
 * Lets an authorised user point the application at another database on the same SQL Server by
 * rewriting the database name in the configuration file. The constructor reads the current name
 * and proposes a next-year name. Both commands run through GuardedAsync, which checks permission,
 * toggles the busy flag and logs exceptions. ProbeCommand only validates the typed name and probes
 * the server. SwitchCommand does the same, then requires an acceptable outcome and a Yes from the
 * user before making its one file write. ProbeServerAsync uses read-only queries, and
 * ValidateAndProbeAsync turns each outcome into a coloured status line.
 */
using Microsoft.Data.SqlClient;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Media;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Settings.NewYearDatabase
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Exposed as IsIdle; since IsIdle is computed, GuardedAsync raises its change notification
        /// by hand whenever this flips.
        /// </summary>
        private bool _busy;
        private readonly ERPServices _services = new();
        private readonly ICurrentUser _currentUser = WpfCurrentUser.Shared;

        private string _newDatabaseName = string.Empty;
        private string _statusText = string.Empty;
        private Brush _statusBrush = Brushes.Gray;

        public IndexViewModel()
        {
            CurrentDatabaseName = DatabaseConfigFile.ReadCurrentDatabaseName();
            // Set on the backing field directly, which is enough because no view is bound yet
            // during construction.
            _newDatabaseName = SuggestNextName(CurrentDatabaseName);

            ProbeCommand = new RelayCommand(ProbeOnlyAsync, CanEdit);
            SwitchCommand = new RelayCommand(SwitchAsync, CanEdit);
        }

        public RelayCommand ProbeCommand { get; }
        public RelayCommand SwitchCommand { get; }

        public string CurrentDatabaseName { get; }

        public string NewDatabaseName
        {
            get => _newDatabaseName;
            set
            {
                // Surrounding spaces are removed and null becomes an empty string, which later
                // fails the name pattern check.
                _newDatabaseName = value?.Trim() ?? string.Empty;
                OnPropertyChange();
            }
        }

        public string StatusText
        {
            get => _statusText;
            private set
            {
                _statusText = value;
                OnPropertyChange();
            }
        }

        public Brush StatusBrush
        {
            get => _statusBrush;
            private set
            {
                _statusBrush = value;
                OnPropertyChange();
            }
        }

        public bool IsIdle => !_busy;

        /// <summary>
        /// ServerUnreachable is also returned for names rejected locally, so callers treat it
        /// simply as "do not proceed".
        /// </summary>
        private enum ProbeOutcome
        {
            NotExistsCanCreate,
            NotExistsNoDbcreator,
            ExistsAccessible,
            ExistsInaccessible,
            ExistsForeign,
            Unverifiable,
            ServerUnreachable
        }

        /// <summary>
        /// Both the Edite permission and membership of the main department are required for either
        /// command.
        /// </summary>
        private bool CanEdit()
            => _currentUser.HasPermission(EnumPermission.Edite) && _currentUser.IsMainDepartment;

        private async Task ProbeOnlyAsync() => await GuardedAsync(async () => { await ValidateAndProbeAsync(); });

        private async Task SwitchAsync()
        {
            await GuardedAsync(async () =>
            {
                ProbeOutcome outcome = await ValidateAndProbeAsync();
                // Only a free name the account can create, or an existing database that looks like
                // one of this application's, may be switched to; every other outcome has already
                // set its status.
                if (outcome != ProbeOutcome.NotExistsCanCreate && outcome != ProbeOutcome.ExistsAccessible)
                    return;

                if (MessageBox.Show(
                        string.Format(TranslationSource.Instance["NewYearDbSwitchConfirm"], NewDatabaseName),
                        TranslationSource.Instance["NewYearDatabase"],
                        MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
                    return;

                // The only file write, and only once every server check already passed.
                try
                {
                    // On failure the exception message goes into the status line, and no success
                    // message is shown.
                    DatabaseConfigFile.RewriteDatabaseName(CurrentDatabaseName, NewDatabaseName);
                }
                catch (Exception ex)
                {
                    SetStatus(string.Format(TranslationSource.Instance["NewYearDbConfigWriteFailed"], ex.Message), error: true);
                    return;
                }

                SetStatus(TranslationSource.Instance["NewYearDbSwitchDone"], error: false, success: true);
                // Success is shown both in the status line and as a separate message.
                _services.DisplayMessage(TranslationSource.Instance["NewYearDbSwitchDone"]);
            });
        }

        private async Task GuardedAsync(Func<Task> action)
        {
            if (!CanEdit())
            {
                _services.DisplayMessage(Messages.DontHavePermission);
                return;
            }

            // The busy flag is set before the action is awaited, and the finally block clears it
            // even when the action throws.
            _busy = true;
            OnPropertyChange(nameof(IsIdle));
            try
            {
                await action();
            }
            catch (Exception ex)
            {
                // Exceptions are only logged, so the status line keeps whatever text it last held.
                _services.LogError("Settings.NewYearDatabase", null, ex);
            }
            finally
            {
                _busy = false;
                OnPropertyChange(nameof(IsIdle));
            }
        }

        /// <summary>
        /// Validates the typed name locally, then probes the server (read-only, on a connection open
        /// against master) and maps the two facts into a status line. Writes no file.
        /// </summary>
        private async Task<ProbeOutcome> ValidateAndProbeAsync()
        {
            // Allows 1 to 100 letters, digits, underscores or hyphens; for example "Shop 2027"
            // fails on the space, and the status shows the invalid-name text without contacting
            // the server.
            if (!Regex.IsMatch(NewDatabaseName, @"^[A-Za-z0-9_-]{1,100}$"))
            {
                SetStatus(TranslationSource.Instance["NewYearDbInvalidName"], error: true);
                return ProbeOutcome.ServerUnreachable;
            }
            // The comparison ignores case, so "shop2026" counts as the same name as "Shop2026".
            if (string.Equals(NewDatabaseName, CurrentDatabaseName, StringComparison.OrdinalIgnoreCase))
            {
                SetStatus(TranslationSource.Instance["NewYearDbSameName"], error: true);
                return ProbeOutcome.ServerUnreachable;
            }

            (ProbeOutcome outcome, string serverError) = await ProbeServerAsync(NewDatabaseName);

            (string key, bool error) = outcome switch
            {
                ProbeOutcome.NotExistsCanCreate => ("NewYearDbStatusNotExistsOk", false),
                ProbeOutcome.ExistsAccessible => ("NewYearDbStatusExistsAccessible", false),
                ProbeOutcome.NotExistsNoDbcreator => ("NewYearDbStatusNoDbcreator", true),
                ProbeOutcome.ExistsInaccessible => ("NewYearDbStatusExistsInaccessible", true),
                ProbeOutcome.ExistsForeign => ("NewYearDbStatusExistsForeign", true),
                ProbeOutcome.Unverifiable => ("NewYearDbStatusUnverifiable", true),
                _ => ("NewYearDbStatusServerUnreachable", true)
            };

            // Only the unreachable text has a placeholder, which receives the server's error
            // message.
            string text = outcome == ProbeOutcome.ServerUnreachable
                ? string.Format(TranslationSource.Instance[key], serverError)
                : TranslationSource.Instance[key];

            // Any outcome that is not an error is painted with the success brush.
            SetStatus(text, error, success: !error);
            return outcome;
        }

        private static async Task<(ProbeOutcome Outcome, string ServerError)> ProbeServerAsync(string dbName)
        {
            // The configured connection string serves as the template; only the catalog changes
            // for each of the two connections below.
            var masterBuilder = new SqlConnectionStringBuilder(DatabaseConfigFile.ReadConnectionString());

            bool exists;
            bool canCreate;
            bool canViewAll;
            try
            {
                // Connecting to master lets the probe run whether or not the target database
                // exists.
                masterBuilder.InitialCatalog = "master";
                await using (var connection = new SqlConnection(masterBuilder.ConnectionString))
                {
                    await connection.OpenAsync();
                    await using (SqlCommand command = connection.CreateCommand())
                    {
                        // The query returns one row of three integers: existence, create
                        // permission and view-any-database permission, with ISNULL turning a NULL
                        // permission result into 0.
                        command.CommandText =
                            "SELECT CASE WHEN DB_ID(@name) IS NULL THEN 0 ELSE 1 END, " +
                            "ISNULL(HAS_PERMS_BY_NAME(NULL, NULL, 'CREATE ANY DATABASE'), 0), " +
                            "ISNULL(HAS_PERMS_BY_NAME(NULL, NULL, 'VIEW ANY DATABASE'), 0)";
                        // The name is sent as a parameter rather than spliced into the SQL text.
                        command.Parameters.AddWithValue("@name", dbName);
                        await using SqlDataReader reader = await command.ExecuteReaderAsync();
                        await reader.ReadAsync();
                        exists = reader.GetInt32(0) == 1;
                        canCreate = reader.GetInt32(1) == 1;
                        canViewAll = reader.GetInt32(2) == 1;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure to open or query master is reported as unreachable, carrying the
                // exception message.
                return (ProbeOutcome.ServerUnreachable, ex.Message);
            }

            if (!exists)
            {
                if (!canViewAll)
                {
                    // The database is not even listed usably: either it does not exist or it is hidden
                    // from us, and we cannot tell. Never report "free" in that case.
                    return (ProbeOutcome.Unverifiable, string.Empty);
                }

                // When the name is visible as free, the create permission decides between the two
                // not-exists outcomes.
                return (canCreate ? ProbeOutcome.NotExistsCanCreate : ProbeOutcome.NotExistsNoDbcreator, string.Empty);
            }

            try
            {
                // A second connection opens the target database itself; failing to open or query
                // it means the database exists but this account cannot use it.
                var dbBuilder = new SqlConnectionStringBuilder(masterBuilder.ConnectionString)
                {
                    InitialCatalog = dbName
                };
                await using var connection = new SqlConnection(dbBuilder.ConnectionString);
                await connection.OpenAsync();
                await using SqlCommand command = connection.CreateCommand();
                // Returns whether dbo.Users exists and how many user tables the database holds.
                command.CommandText =
                    "SELECT CASE WHEN OBJECT_ID('dbo.Users') IS NOT NULL THEN 1 ELSE 0 END, " +
                    "(SELECT COUNT(*) FROM sys.tables)";
                await using SqlDataReader reader = await command.ExecuteReaderAsync();
                await reader.ReadAsync();
                bool hasUsers = reader.GetInt32(0) == 1;
                int tables = reader.GetInt32(1);

                // An empty database or one with dbo.Users is accepted; for example, 12 tables
                // without dbo.Users gives ExistsForeign.
                return (hasUsers || tables == 0 ? ProbeOutcome.ExistsAccessible : ProbeOutcome.ExistsForeign,
                    string.Empty);
            }
            catch
            {
                // Exists but the logged-in account cannot connect or query it.
                return (ProbeOutcome.ExistsInaccessible, string.Empty);
            }
        }

        /// <summary>
        /// Errors use a fixed red; success and neutral text use the BrandGreen and TextMuted
        /// application resources, and FindResource throws if either is missing.
        /// </summary>
        private void SetStatus(string text, bool error, bool success = false)
        {
            StatusText = text;
            StatusBrush = error
                ? new SolidColorBrush(Color.FromRgb(220, 38, 38))
                : success
                    ? (Brush)System.Windows.Application.Current.FindResource("BrandGreen")
                    : (Brush)System.Windows.Application.Current.FindResource("TextMuted");
        }

        /// <summary>
        /// "IxdaLor2026" becomes "IxdaLor2027"; a name with no trailing year gets
        /// the current year appended instead. Only ever proposes - the admin still types and sees it.
        /// </summary>
        private static string SuggestNextName(string current)
        {
            // With no current name, there is nothing to propose.
            if (string.IsNullOrEmpty(current)) return string.Empty;

            // The lazy prefix leaves exactly the last four digits for the year, so "Db12345"
            // splits into "Db1" and "2345" and becomes "Db12346"; "Shop" has no match and gets the
            // current year appended.
            Match match = Regex.Match(current, @"^(.*?)(\d{4})$");
            if (!match.Success)
                return current + DateTime.Now.Year;

            // Parsing cannot fail because the group holds exactly four digits, but "9999" becomes
            // 10000, a five-digit year.
            int nextYear = int.Parse(match.Groups[2].Value) + 1;
            return match.Groups[1].Value + nextYear;
        }
    }
}

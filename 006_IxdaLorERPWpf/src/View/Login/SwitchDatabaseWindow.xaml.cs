/*
 * Lists the other databases on the same SQL Server that the current configuration can switch to
 * and lets the user pick one. The current database name is read once in the constructor and used
 * both to exclude itself from the query and as the old value replaced in the configuration. The
 * list is loaded asynchronously after the window opens, and the switch button is enabled only when
 * at least one name was found. Confirming a switch rewrites the configured database name and then
 * restarts the application; a failed rewrite is reported and nothing restarts.
 */
using Microsoft.Data.SqlClient;
using System.Text.RegularExpressions;
using System.Windows;
using IxdaLor.ERP.Wpf.Localization;
using System.Threading.Tasks;
using IxdaLor.ERP.Wpf.Helpers;

namespace IxdaLor.ERP.Wpf.View.Login;

/// <summary>
/// Lógica de interacción para SwitchDatabaseWindow.xaml
/// </summary>
public partial class SwitchDatabaseWindow : Window
{
    private readonly string _currentDatabase;

    public SwitchDatabaseWindow()
    {
        InitializeComponent();
        _currentDatabase = DatabaseConfigFile.ReadCurrentDatabaseName();
        TxtCurrentDb.Text = _currentDatabase;
        // Loading runs after the window is shown; errors end up in the status text rather than
        // escaping the handler.
        Loaded += async (_, _) => await LoadDatabasesAsync();
    }

    // Descubre las bases de datos del mismo servidor (conectando a master): descarta las de sistema, las que no estan
    // ONLINE o sin acceso (HAS_DBACCESS), las que no tienen dbo.Users y la base activa. Solo admite nombres con
    // letras, numeros, _ y -, de 1 a 100 caracteres.
    private async Task LoadDatabasesAsync()
    {
        try
        {
            // Copies the configured connection string and changes only the catalog, keeping the
            // same server and credentials.
            var masterBuilder = new SqlConnectionStringBuilder(DatabaseConfigFile.ReadConnectionString())
            {
                InitialCatalog = "master"
            };
            var names = new List<string>();
            await using (var connection = new SqlConnection(masterBuilder.ConnectionString))
            {
                await connection.OpenAsync();
                await using var command = connection.CreateCommand();
                command.CommandText = @"SELECT name FROM sys.databases
                WHERE database_id > 4 AND state = 0 AND HAS_DBACCESS(name) = 1
                  AND name <> @current
                  AND OBJECT_ID(QUOTENAME(name) + '.dbo.Users') IS NOT NULL
                ORDER BY name";
                // The current name is passed as a parameter rather than concatenated into the SQL
                // text.
                command.Parameters.AddWithValue("@current", _currentDatabase);
                await using var reader = await command.ExecuteReaderAsync();
                while (await reader.ReadAsync())
                {
                    var name = reader.GetString(0);
                    // Names outside the pattern are silently dropped: "Shop_A" and "Shop-A" are
                    // kept, "Shop A" is not.
                    if (Regex.IsMatch(name, @"^[A-Za-z0-9_-]{1,100}$"))
                    {
                        names.Add(name);
                    }
                }
            }

            // The list is assigned even when empty; the switch button is enabled only in the
            // non-empty branch.
            CmbDatabases.ItemsSource = names;
            if (names.Count == 0)
            {
                ShowStatus(TranslationSource.Instance["SwitchDbNoOthers"]);
            }
            else
            {
                // Results come back ordered by name, so the alphabetically first database is
                // preselected.
                CmbDatabases.SelectedIndex = 0;
                BtnSwitch.IsEnabled = true;
            }
        }
        catch (Exception ex)
        {
            // Any failure to connect or read, including a missing connection string, lands here
            // with the exception message.
            ShowStatus(string.Format(TranslationSource.Instance["NewYearDbStatusServerUnreachable"], ex.Message));
        }
    }

    private void Switch_Click(object sender, RoutedEventArgs e)
    {
        // Nothing happens unless a non-blank string item is selected.
        if (CmbDatabases.SelectedItem is not string target || string.IsNullOrWhiteSpace(target))
        {
            return;
        }

        // Any answer other than Yes leaves the configuration untouched.
        if (MessageBox.Show(string.Format(TranslationSource.Instance["SwitchDbConfirm"], target),
            TranslationSource.Instance["SwitchDatabaseTitle"], MessageBoxButton.YesNo, MessageBoxImage.Question) != MessageBoxResult.Yes)
        {
            return;
        }

        try
        {
            DatabaseConfigFile.RewriteDatabaseName(_currentDatabase, target);
        }
        catch (Exception ex)
        {
            ShowStatus(string.Format(TranslationSource.Instance["NewYearDbConfigWriteFailed"], ex.Message));
            // The restart is skipped if writing the configuration failed, so the application keeps
            // running on the old database.
            return;
        }

        ((App)System.Windows.Application.Current).RestartApplication();
    }

    private void Close_Click(object sender, RoutedEventArgs e) => Close();

    /// <summary>
    /// A null message clears the status text.
    /// </summary>
    private void ShowStatus(string message) => TxtStatus.Text = message ?? string.Empty;
}

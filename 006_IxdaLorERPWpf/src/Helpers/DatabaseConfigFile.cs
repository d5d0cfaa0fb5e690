using System.Configuration;
using Microsoft.Data.SqlClient;

namespace IxdaLor.ERP.Wpf.Helpers
{
    /// <summary>
    /// The database connection the program reads at start (App.config: connectionStrings, else
    /// appSettings "ConnectionString"), and the switch of its database name for the next start.
    /// </summary>
    public static class DatabaseConfigFile
    {
        private const string Key = "ConnectionString";

        public static string ReadConnectionString() =>
            ConfigurationManager.ConnectionStrings[Key]?.ConnectionString ?? ConfigurationManager.AppSettings[Key] ?? string.Empty;

        public static string ReadCurrentDatabaseName()
        {
            try { return new SqlConnectionStringBuilder(ReadConnectionString()).InitialCatalog; }
            catch (ArgumentException) { return string.Empty; }
        }

        /// <summary>Writes the new database name into every connection string of App.config that names the current one.</summary>
        public static void RewriteDatabaseName(string currentName, string newName)
        {
            var config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            string Rewrite(string connectionString)
            {
                var builder = new SqlConnectionStringBuilder(connectionString);
                if (string.Equals(builder.InitialCatalog, currentName, StringComparison.OrdinalIgnoreCase))
                    builder.InitialCatalog = newName;
                return builder.ConnectionString;
            }
            if (config.ConnectionStrings.ConnectionStrings[Key] is { } entry)
                entry.ConnectionString = Rewrite(entry.ConnectionString);
            if (config.AppSettings.Settings[Key] is { } setting)
                setting.Value = Rewrite(setting.Value);
            config.Save(ConfigurationSaveMode.Modified);
            ConfigurationManager.RefreshSection("connectionStrings");
            ConfigurationManager.RefreshSection("appSettings");
        }
    }
}

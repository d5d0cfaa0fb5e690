using System.Windows;
using Microsoft.Data.SqlClient;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.Helpers
{
    /// <summary>Turns an exception into the message the user sees: a database that cannot be reached names its server.</summary>
    public static class UserFacingError
    {
        public static void Show(Exception ex, string connectionString, string titleKey = "ErrorTitle") =>
            MessageBox.Show(Describe(ex, ServerFrom(connectionString)), TranslationSource.Instance[titleKey], MessageBoxButton.OK, MessageBoxImage.Error);

        public static string Describe(Exception ex, string server)
        {
            for (var e = ex; e != null; e = e.InnerException)
                if (e is SqlException)
                    return string.Format(TranslationSource.Instance["ErrDatabaseUnreachableFormat"], server);
            return ex?.GetBaseException().Message ?? string.Empty;
        }

        /// <summary>The server named in a connection string, or an empty text when it cannot be read.</summary>
        public static string ServerFrom(string connectionString)
        {
            try { return new SqlConnectionStringBuilder(connectionString ?? string.Empty).DataSource; }
            catch (ArgumentException) { return string.Empty; }
        }
    }
}

/*
 * Backs up and restores SQL Server databases from the backup screen, with each command gated by a
 * permission check on the shared current user. Each operation opens its own ERPDbContext built
 * from the ConnectionString app setting. BackupAsync writes a full backup of the database named by
 * the services to a file chosen in a dialog. RestoreAsync overwrites that same database from a
 * chosen file, taking the data folder from sys.master_files and the logical file names from
 * RESTORE FILELISTONLY. RestoreNorranexAsync restores a fixed database named Marketing into the
 * folder of the connected database's data file. Both restores refuse to run while a session is
 * open, switch the target to single-user mode first, and try to return it to multi-user mode
 * whether the restore succeeds or fails.
 */
using Microsoft.Data.SqlClient;
using Microsoft.EntityFrameworkCore;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Infrastructure;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Helpers.ImportJalnolix;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Data;
using System.IO;
using System.Threading.Tasks;
using IxdaLor.ERP.Wpf.Localization;
using TalroNex.MVVM.ViewModel;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace IxdaLor.ERP.Wpf.ViewModel.BackupRestore
{
    public class FormViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Built in the constructor from the window and used for every dialog, message, progress
        /// indicator, log entry and database name lookup below.
        /// </summary>
        private readonly ERPServices? _services;
        private string? _path;
        private readonly Connect? _connect;
        private readonly Application.Contracts.ICurrentUser _currentUser = WpfCurrentUser.Shared;
        /// <summary>
        /// Read once for the type and shared by NewDbContext and by the raw SqlConnection in
        /// RestoreNorranexAsync.
        /// </summary>
        private static readonly string? _connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];

        /// <summary>
        /// A null connect throws immediately. Both restore commands share the same CanRestore gate.
        /// </summary>
        public FormViewModel(IWindow window, Connect connect) : base()
        {
            _services = new ERPServices(window);
            _connect = connect ?? throw new ArgumentNullException(nameof(connect));
            BackupCommand = new RelayCommand(BackupAsync, CanBackup);
            RestoreCommand = new RelayCommand(RestoreAsync, CanRestore);
            RestoreZentarixCommand = new RelayCommand(RestoreNorranexAsync, CanRestore);
        }
        public RelayCommand BackupCommand { get; }
        public RelayCommand RestoreCommand { get; }
        public RelayCommand RestoreZentarixCommand { get; }
        public string Path
        {
            get { return _path!; }
            set { _path = value; OnPropertyChange(); }
        }
        /// <summary>
        /// Only checks whether the user may see the screen; with none of the three permissions it
        /// shows a message and stops.
        /// </summary>
        public async Task LoadAsync()
        {
            if (!CanView())
            {
                _services!.DisplayMessage(Messages.DontHavePermission);
                return;
            }
            await Task.CompletedTask;
        }
        /// <summary>
        /// The database name is fetched before the try, so a failure there is not turned into the
        /// path message below.
        /// </summary>
        public async Task BackupAsync()
        {
            var dbName = _services!.GetDatabaseName();
            try
            {
                using var context = NewDbContext();
                // A cancelled dialog or a blank path returns with no message.
                var path = _services.ShowBackupDiloge()!;

                if (string.IsNullOrWhiteSpace(path))
                    return;

                // The helpers bracket the name and single-quote the path, so an embedded ] or '
                // cannot end the literal early; for example C:\O'Neil\db.bak becomes
                // 'C:\O''Neil\db.bak'.
                await context.Database.ExecuteSqlRawAsync("USE " + QuoteName(dbName) + "; BACKUP DATABASE " + QuoteName(dbName) + " TO DISK = " + QuoteString(path) + " ;");
                _services.DisplayMessage(Messages.CreateBackup);
            }
            catch (Exception)
            {
                // Every failure, including a SQL error unrelated to the folder, is reported with
                // this same path permission message.
                _services!.DisplayMessage(Messages.ThisPathDontHavePermissionChoosAnotherOne);
            }
            await Task.CompletedTask;
        }

        public async Task RestoreNorranexAsync()
        {
            if (_services!.IsSessionOpenWithOutMessage())
            {
                _services.DisplayMessage(Messages.SessionIsOpenCloseItAndRetry);
                return;
            }

            // The returned name is discarded here; the restore below always targets Marketing.
            _services.GetDatabaseName();
            string dbPath = string.Empty;
            bool dbExist = false;

            // Runs on the current database of the configured connection: type 0 selects its data
            // (rows) file, and dbPath becomes that file's folder. If this fails, the exception is
            // swallowed and dbPath stays empty.
            SqlConnection conn = new SqlConnection(_connectionString);
            SqlCommand cmd = new();
            cmd.Connection = conn;
            cmd.CommandText = @"select physical_name from sys.database_files where type = 0";
            try
            {
                conn.Open();

                // ExecuteScalar returns only the first column of the first row, so with several
                // data files only one of them decides the folder.
                var path = (string)cmd.ExecuteScalar();
                dbPath = System.IO.Path.GetDirectoryName(path)!;
                conn.Close();
            }
            catch (Exception)
            {
                conn.Dispose();
            }

            try
            {
                using var context = NewDbContext();

                var path = _services.ShowRestoreDiloge();

                if (string.IsNullOrWhiteSpace(path))
                    return;

                // The progress indicator starts only after a path is chosen and is stopped on the
                // success path, in the inner catch and in the outer catch.
                _services.DisplayProgress(TranslationSource.Instance["RestoringDatabaseProgressMessage"]);

                var sqlServerConnection =  _services.GetSqlServerConnectionString();
                // dbExist decides both whether the single-user switch runs and whether multi-user
                // mode is restored afterwards, since a database that does not exist yet has no
                // mode to switch.
                dbExist = _connect!.MarketingDatabaseIsExist(sqlServerConnection);

                if (dbExist)
                {
                    // Force other connections off the database
                    await context.Database.ExecuteSqlRawAsync(
                        $"ALTER DATABASE Marketing SET SINGLE_USER WITH ROLLBACK IMMEDIATE");
                }

                // Paths travel as SqlParameters instead of quoted literals. REPLACE overwrites an
                // existing Marketing, and the MOVE clauses require the backup to hold logical
                // files named Marketing and Marketing_log. With dbPath C:\Data the files land at
                // C:\Data\Marketing.mdf and C:\Data\Marketing_log.ldf.
                string restorQurry = $@"USE master; RESTORE DATABASE Marketing FROM DISK = @path WITH REPLACE, RECOVERY, MOVE 'Marketing' TO @marketingMdfPath, MOVE 'Marketing_log' TO @marketingLogPath;";
                try
                {
                    // ExecuteSqlAsync is used here because it attaches SqlParameter objects to a
                    // plain command on the context's connection.
                    await ExecuteSqlAsync(context, restorQurry,
                        new SqlParameter("@path", path),
                        new SqlParameter("@marketingMdfPath", dbPath + "\\" + "Marketing" + ".mdf"),
                        new SqlParameter("@marketingLogPath", dbPath + "\\" + "Marketing" + "_log" + ".ldf"));

                    // Multi-user access is turned back on here after a successful restore, and in
                    // the inner catch after a failed one.
                    await context.Database.ExecuteSqlRawAsync(
                        $"ALTER DATABASE Marketing SET Multi_User WITH ROLLBACK IMMEDIATE ");

                    _services.StopProgress();
                    _services.DisplayMessage(Messages.CreateRestore);
                }
                catch (Exception ex)
                {
                    // A restore failure is handled here and does not reach the outer catch, so the
                    // user sees the raw SQL error text.
                    _services.StopProgress();
                    _services.DisplayMessage($"Error during database restore: {ex.Message}");
                    _services.LogError("RestoreNorranexAsync - Database Restore Error", null, ex);
                    if (dbExist)
                    {
                        await context.Database.ExecuteSqlRawAsync(
                            $"ALTER DATABASE Marketing SET Multi_User WITH ROLLBACK IMMEDIATE ");
                    }
                }
            }
            catch (Exception ex)
            {
                // Reached for failures outside the inner try, such as the dialog, the existence
                // check or the single-user switch. The context declared inside the try is already
                // disposed at this point, which is why a new one is opened.
                _services.DisplayMessage(TranslationSource.Instance["RestoreDataErrorMessage"] + Environment.NewLine + ex.Message);

                // Ensure multi-user mode is restored even after an error
                using var recoveryContext = NewDbContext();
                if (dbExist)
                {
                    await recoveryContext.Database.ExecuteSqlRawAsync(
                        $"ALTER DATABASE Marketing SET Multi_User WITH ROLLBACK IMMEDIATE ");
                }
                _services.StopProgress();
                _services.LogError("backup and restore / FormViewModel / RestoreAsync", null, ex);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Creates a command on the context's own connection and opens and closes it through EF
        /// Core, so EF's view of the connection state stays consistent. The finally block closes
        /// the connection even when the statement throws.
        /// </summary>
        private async Task ExecuteSqlAsync(ERPDbContext context, string sql, params SqlParameter[] parameters)
        {
            using var command = context.Database.GetDbConnection().CreateCommand();
            command.CommandText = sql;
            command.Parameters.AddRange(parameters);
            await context.Database.OpenConnectionAsync();
            try
            {
                await command.ExecuteNonQueryAsync();
            }
            finally
            {
                await context.Database.CloseConnectionAsync();
            }
        }

        /// <summary>
        /// Attached in RestoreAsync; writes server informational messages raised on that connection
        /// to the console.
        /// </summary>
        private void myConnection_InfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            Console.WriteLine(e.Message);
        }
        public async Task RestoreAsync()
        {


            if (_services!.IsSessionOpenWithOutMessage())
            {
                _services.DisplayMessage(Messages.SessionIsOpenCloseItAndRetry);
                return;
            }
            // This name is used three ways: as the restore target, as the LIKE prefix for the file
            // lookup and as the base of the new physical and logical file names.
            var databaseName = _services!.GetDatabaseName();

            try
            {
                using var context = NewDbContext();

                var path = _services.ShowRestoreDiloge();
                string logicalName = string.Empty;

                string orginalLog = string.Empty;

                string dbPath = string.Empty;


                // The cast depends on NewDbContext configuring the SQL Server provider. The
                // handler is attached before the connection opens.
                var sqlConnection = (SqlConnection)context.Database.GetDbConnection();
                // The returned name is discarded.
                context.Database.DisplayName();
                sqlConnection.InfoMessage += myConnection_InfoMessage;

                // Returns after the handler is attached but before the connection opens; the using
                // disposes the context.
                if (string.IsNullOrWhiteSpace(path))
                    return;

                // Opened directly so that the SqlCommands below can run on it; EF's raw calls in
                // this method run on the same connection.
                sqlConnection.Open();
                //Get MDF And LDF Name

                using (SqlCommand restCmd = new SqlCommand("USE MASTER; Select " +
                                                               " DB_ID(DB_NAME()), " +
                                                               "DB_NAME(DB_ID()), " +
                                                               "name, " +
                                                               "physical_name, type FROM sys.master_files WHERE name like " + QuoteString(databaseName + "%") + ";", sqlConnection))
                {
                    SqlDataReader dtrFiles = restCmd.ExecuteReader();
                    while (dtrFiles.Read())
                    {
                        // Any file whose logical name starts with databaseName matches the query,
                        // and the last type 0 (data) row read sets dbPath.
                        if (dtrFiles["Type"].ToString() == "0")
                        {
                            dbPath = System.IO.Path.GetDirectoryName(dtrFiles.GetString(3))!;
                        }
                    }
                    dtrFiles.Close();
                }
                //Disable multi user
                await context.Database.ExecuteSqlRawAsync("ALTER DATABASE " + QuoteName(databaseName) + " SET SINGLE_USER WITH ROLLBACK IMMEDIATE");

                //Read the logical file names from the backup
                string sqlStatment = "RESTORE FILELISTONLY FROM DISK = " + QuoteString(path) + ";";

                // Executes the file list query through EF, discarding its rows; the reader below
                // runs the same statement to read them.
                await context.Database.ExecuteSqlRawAsync(sqlStatment);


                using (SqlCommand restCmd = new SqlCommand(sqlStatment, sqlConnection))
                {
                    SqlDataReader dtr = restCmd.ExecuteReader();
                    while (dtr.Read())
                    {
                        // Rows of type D give the data file's logical name and all other rows give
                        // the log's; with several files, the last row of each kind wins.
                        if (dtr["Type"].ToString() == "D")
                        {
                            logicalName = dtr["LogicalName"].ToString()!;
                        }
                        else
                        {
                            orginalLog = dtr["LogicalName"].ToString()!;
                        }
                    }
                    dtr.Close();
                }
                // For databaseName ERP and dbPath D:\SQL, the files are moved to D:\SQL\ERP.MDF
                // and D:\SQL\ERP_log.ldf. REPLACE overwrites the existing database and RECOVERY
                // brings it online.
                sqlStatment = "USE MASTER; RESTORE DATABASE " + QuoteName(databaseName) + " FROM DISK = " + QuoteString(path) + " WITH MOVE " + QuoteString(logicalName) + " TO "
                                   + QuoteString(dbPath + "\\" + databaseName + ".MDF") + ", MOVE " + QuoteString(orginalLog) + " TO " +
                                    QuoteString(dbPath + "\\" + databaseName + "_log.ldf") + ", REPLACE, recovery;";
                await context.Database.ExecuteSqlRawAsync(sqlStatment);

                // Renames the restored logical data file to the database name, and the next
                // statement renames the log to databaseName_log, so the logical names match the
                // physical ones whatever the backup contained.
                sqlStatment = "USE " + QuoteName(databaseName) + "; ALTER DATABASE  " + QuoteName(databaseName) + " MODIFY FILE(NAME =" + QuoteString(logicalName) + ", NEWNAME = " + QuoteString(databaseName) + ")";
                await context.Database.ExecuteSqlRawAsync(sqlStatment);

                sqlStatment = "USE " + QuoteName(databaseName) + "; ALTER DATABASE  " + QuoteName(databaseName) + " MODIFY FILE(NAME =" + QuoteString(orginalLog) + ", NEWNAME = " + QuoteString(databaseName + "_log") + ")";
                await context.Database.ExecuteSqlRawAsync(sqlStatment);

                // Reopens the database to all users after the rename steps succeed.
                await context.Database.ExecuteSqlRawAsync("ALTER DATABASE " + QuoteName(databaseName) + " SET Multi_User WITH ROLLBACK IMMEDIATE ");

                _services.DisplayMessage(Messages.CreateRestore);
            }
            catch (Exception exp)
            {
                _services.DisplayMessage(TranslationSource.Instance["RestoreDataErrorMessage"] + Environment.NewLine + exp.Message);
                // The try's context is disposed by now, so a new one runs the multi-user reset.
                // The reset runs whatever step failed, even one before the single-user switch.
                using var context = NewDbContext();
                await context.Database.ExecuteSqlRawAsync("ALTER DATABASE " + QuoteName(databaseName) + " SET Multi_User WITH ROLLBACK IMMEDIATE ");
                _services.LogError("backup and restor / FormViewModel / RestoreAsync", null, exp);
            }
            await Task.CompletedTask;
        }

        /// <summary>
        /// Wraps a name in brackets and doubles any ], so a]b becomes [a]]b]; null gives [].
        /// </summary>
        private static string QuoteName(string? name)
        {
            return "[" + name?.Replace("]", "]]") + "]";
        }

        /// <summary>
        /// Wraps a value in single quotes and doubles any ', so it's becomes 'it''s'; null gives
        /// ''.
        /// </summary>
        private static string QuoteString(string? value)
        {
            return "'" + value?.Replace("'", "''") + "'";
        }

        /// <summary>
        /// Returns a fresh context on the configured connection string each time; the caller owns
        /// it and disposes it.
        /// </summary>
        private ERPDbContext NewDbContext()
        {
            return new(new DbContextOptionsBuilder().UseSqlServer(_connectionString).Options);
        }
        /// <summary>
        /// Any one of the three permissions is enough to open the screen.
        /// </summary>
        private bool CanView()
        {
            return _currentUser.HasPermission(EnumPermission.MenuBackupRestore) ||
                _currentUser.HasPermission(EnumPermission.DatabaseBackup) ||
                _currentUser.HasPermission(EnumPermission.DatabaseRestore);
        }

        private bool CanBackup()
        {
            return _currentUser.HasPermission(EnumPermission.DatabaseBackup);
        }

        private bool CanRestore()
        {
            return _currentUser.HasPermission(EnumPermission.DatabaseRestore);
        }
    }
}

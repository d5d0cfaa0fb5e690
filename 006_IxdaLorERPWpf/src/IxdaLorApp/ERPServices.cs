/*
 * Gives the WPF screens one helper for their shared chores: building the business-layer ERPApp
 * over a fresh SQL Server ERPDbContext, running actions with retries and error logging, showing
 * messages, progress and loading windows, marking invalid input controls red, picking files,
 * converting images, and backing up the database. The connection string is read from appSettings
 * when an instance is made. It feeds the context factory, the backup and the name parsers. An
 * optional IWindow supplies the controls that error marking and freezing walk through. Progress
 * and loading windows are held in fields, so DisplayProgress must come before UpdateProgress and
 * StopProgress, and Loading must come before EndLoading. Failures from SafeExcuteAsync go through
 * the CallAsync retry loop and end in LogError, which appends to a daily log file and shows a
 * message box.
 */
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure;
using IxdaLor.ERP.Infrastructure.Persistence.Interceptors;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.View;
using IxdaLor.ERP.Wpf.ViewModel.Sessions;
using D = System.Drawing;
using WF = System.Windows.Forms;
using Microsoft.Extensions.Logging;
using TalroNex.TaskProviders;
using Microsoft.Data.SqlClient;

namespace IxdaLor.ERP.Wpf.IxdaLorApp
{
    public class ERPServices
    {
        /// <summary>
        /// Images folder under the process's current directory at the time this instance is built;
        /// ImageCopy and ImageDelete create it on demand, and SetImagePath builds file names inside
        /// it.
        /// </summary>
        private string _imagePath = @Directory.GetCurrentDirectory() + "\\Images";
        private ERPDbContext _context;
        private UnitOfWork _unitOfWork;
        private IWindow _window;
        private string _path;
        /// <summary>
        /// One dialog shared by every image picker below, so its title, filter and last chosen file
        /// carry over between calls.
        /// </summary>
        private OpenFileDialog op = new OpenFileDialog();
        /// <summary>
        /// Read once per instance from appSettings; every context, the backup, GetDatabaseName and
        /// GetDataSource all work from this same value.
        /// </summary>
        private string _connectionString = System.Configuration.ConfigurationManager.AppSettings["ConnectionString"];
        /// <summary>
        /// Replaced on each DisplayProgress and set to null by StopProgress once closed; until the
        /// first DisplayProgress it holds a window that has never been shown.
        /// </summary>
        private MahMessage messageWindow = new MahMessage();
        /// <summary>
        /// Stays null until Loading runs; EndLoading acts on whatever this holds.
        /// </summary>
        Loading loading = null!;
        private readonly ILogger<Loading> logger;


        /// <summary>
        /// Without a window, DisplayErrors and ClearErrors do nothing, and FreezeWindow, which
        /// reads _window directly, needs the other constructor.
        /// </summary>
        public ERPServices()
        {

            // Both constructors build their own factory with console and debug output; the logger
            // is handed to each Loading window.
            ILoggerFactory factory = LoggerFactory.Create(builder =>
            {
                builder.AddConsole().AddDebug();
            });
            logger = factory.CreateLogger<Loading>();
        }

        /// <summary>
        /// The window's GetControles list is what error marking, clearing and freezing scan.
        /// </summary>
        public ERPServices(IWindow window)
        {
            _window = window;
            ILoggerFactory factory = LoggerFactory.Create(builder =>
            {
                builder.AddConsole().AddDebug();
            });
            logger = factory.CreateLogger<Loading>();
        }
        // The other flags the screens pass name options of the business layer this class does not
        // have; only login and tracking change what is built here.
        public async Task<ERPApp> InitializeAsync(bool login = false, bool enableTracking = true, bool disableTracking = false,
            bool isLogin = false, bool hasTransaction = true, bool reportMessages = true, bool withFullMessage = true,
            bool updateToken = true, bool isDisplayModal = true, bool read = true, bool silent = true,
            bool doBaseChecks = true, bool autoSave = true)
        {
            // isLogin is folded into login so either flag selects the anonymous user below.
            login |= isLogin;
            // Every call makes a new context and unit of work, replacing the ones held from the
            // previous call.
            _context = NewDbContext();
            // Tracking is turned off if either flag asks for it; with the defaults (true, false)
            // queries stay tracked.
            if (!enableTracking || disableTracking)
                _context.ChangeTracker.QueryTrackingBehavior = QueryTrackingBehavior.NoTracking;
            // On login no session user exists yet, so the anonymous user goes to the unit of work;
            // otherwise the user comes from the stored session object. The context itself is built
            // by NewDbContext with the session user in both cases.
            var currentUser = login
                ? Application.Contracts.AnonymousCurrentUser.Instance
                : IxdaLor.ERP.Application.Contracts.UserLoginCurrentUserExtensions.AsCurrentUserFromSessionObject(ERPSettingProperty.UserLogin);
            // With no service provider set, these lookups give null and the nulls are passed on
            // unchanged.
            var config = ServiceProviderHelper.ServiceProvider?.GetService<IConfiguration>();
            var settingsService = ServiceProviderHelper.ServiceProvider?.GetService<IxdaLor.ERP.Application.Contracts.ISettingsService>();

            _unitOfWork = new UnitOfWork(_context, currentUser, config, settingsService);
            _ = ERPSettingProperty.TreasuryId;
            var mediator = ServiceProviderHelper.ServiceProvider?.GetService<IMediator>();
            var settingsAccessor = ServiceProviderHelper.ServiceProvider?.GetService<IxdaLor.ERP.Application.Contracts.ISettingsService>();

            // The same unit of work and user go to ERPApp; nothing here awaits, so the task is
            // already complete when returned.
            return new ERPApp(new ApplicationParameters(_unitOfWork, currentUser, mediator, settings: settingsAccessor));
        }
        /// <summary>
        /// Builds a new SQL Server context with the ERP interceptors bound to the session user; the
        /// caller owns it and disposes it, as TakeBackup does with its using block.
        /// </summary>
        private ERPDbContext NewDbContext()
        {
            var currentUser = IxdaLor.ERP.Application.Contracts.UserLoginCurrentUserExtensions.AsCurrentUserFromSessionObject(ERPSettingProperty.UserLogin);
            var optionsBuilder = new DbContextOptionsBuilder<ERPDbContext>();
            optionsBuilder.UseSqlServer(_connectionString)
                .AddErpInterceptors(currentUser);
            var options = optionsBuilder.Options;
            try
            {
                return new ERPDbContext(options, currentUser);
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Runs the operation and retries only on DbUpdateException. count starts at retryCount + 1
        /// and drops before each attempt, and the filter retries only while it is still above zero.
        /// With the defaults, count goes 6, then 5, 4, 3, 2, 1, 0 across attempts: six attempts
        /// with five 100 ms pauses, and the sixth failure propagates. Any other exception
        /// propagates at once, and a retryCount of zero or less gives a single attempt.
        /// </summary>
        public async Task<T> CallAsync<T>(Func<Task<T>> operation, int retryCount = 5, int millisecondsDelay = 100)
        {
            var count = retryCount + 1;
            while (true)
            {
                try
                {
                    count--;
                    return await operation();
                }
                catch (DbUpdateException) when (count > 0)
                {
                    await Task.Delay(millisecondsDelay); // Delay between retries
                }
            }
        }
        public bool Confirm(string message)
        {
            // Shorthand for an OK/Cancel box.
            return Confirm(message, MessageBoxButton.OKCancel);
        }
        /// <summary>
        /// Only Yes or OK count as consent; No, Cancel or closing the box return false.
        /// </summary>
        public bool Confirm(string message, MessageBoxButton buttonType)
        {
            var result = MessageBox.Show(message, Messages.Message, buttonType, MessageBoxImage.Information);
            if (result.Equals(MessageBoxResult.Yes) || result.Equals(MessageBoxResult.OK))
                return true;
            return false;
        }
        /// <summary>
        /// Shows a fresh borderless progress window at screen centre and disables the main window
        /// until StopProgress. Dispatcher.Invoke lets this be called from a worker thread and
        /// returns once the window is shown; nothing is awaited here.
        /// </summary>
        public async void DisplayProgress(string message)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                // Create a new instance each time to avoid the "Window already closed" error
                messageWindow = new MahMessage();
                messageWindow.Message = message;
                messageWindow.WindowStyle = WindowStyle.None;
                messageWindow.ResizeMode = ResizeMode.NoResize;
                messageWindow.WindowStartupLocation = WindowStartupLocation.CenterScreen;

                if (System.Windows.Application.Current.MainWindow != null)
                {
                    System.Windows.Application.Current.MainWindow.IsEnabled = false;
                }

                // Show rather than ShowDialog keeps this from blocking the caller; the disabled
                // main window is what stops user input.
                messageWindow.Show();

                messageWindow.Activate();
                messageWindow.Focus();
            });

        }
        /// <summary>
        /// The outer check skips the dispatcher call when no window exists; the inner one covers
        /// StopProgress clearing the field between dispatch and run.
        /// </summary>
        public void UpdateProgress(string message)
        {
            if (messageWindow != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (messageWindow != null)
                    {
                        messageWindow.Message = message;
                    }
                }, System.Windows.Threading.DispatcherPriority.Normal);
            }
        }
        /// <summary>
        /// Runs at Send priority so the close goes ahead of pending dispatcher work. A window that
        /// never loaded is not closed and the field is kept, but the main window is re-enabled
        /// either way. If the field is already null, nothing here runs, including the re-enable.
        /// </summary>
        public void StopProgress()
        {
            if (messageWindow != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        if (messageWindow != null && messageWindow.IsLoaded)
                        {
                            messageWindow.Close();
                            messageWindow = null; // Prevent subsequent calls from interacting with a closed window
                        }
                    }
                    catch
                    {
                        // Ignore errors triggered by windows that were already closed or switched threads
                    }

                    // Always restore the main window interaction
                    if (System.Windows.Application.Current.MainWindow != null)
                    {
                        System.Windows.Application.Current.MainWindow.IsEnabled = true;
                        System.Windows.Application.Current.MainWindow.Activate();
                    }
                }, System.Windows.Threading.DispatcherPriority.Send);
            }
        }
        /// <summary>
        /// Modal; returns when the user closes the message.
        /// </summary>
        public void DisplayMessage(string message)
        {
            var m = new IxdaLor.ERP.Wpf.View.Message();
            m.Display(message);
            m.ShowDialog();
        }
        /// <summary>
        /// Before the modal message, error keys are shown as red borders on the window's controls,
        /// or old marks are cleared when there are none.
        /// </summary>
        public void DisplayMessage(Response response)
        {
            if (response.Errors.Any())
                DisplayErrors(response);
            else
                ClearErrors();
            var m = new IxdaLor.ERP.Wpf.View.Message();
            m.Display(response.Message);
            m.ShowDialog();
        }
        /// <summary>
        /// Returns whatever result the message window records for the button the user picked.
        /// </summary>
        public MessageBoxResult ShowCustomMessage(string message, MessageBoxButton buttonType = MessageBoxButton.OK)
        {
            var m = new IxdaLor.ERP.Wpf.View.Message();
            m.Display(message, buttonType);
            m.ShowDialog();
            return m.Result;
        }
        /// <summary>
        /// Grids whose name contains GridFreeze are disabled and greyed. Every button turns
        /// SkyBlue, and buttons whose name contains BtnClear are explicitly enabled.
        /// </summary>
        public void FreezeWindow()
        {
            foreach (var item in _window.GetControles())
            {
                if (item is Grid grid)
                {
                    if (grid.Name.Contains("GridFreeze"))
                    {
                        grid.IsEnabled = false;
                        grid.Background = Brushes.Silver;
                    }
                }
                if (item is Button btn)
                {
                    if (btn.Name.Contains("BtnClear"))
                        btn.IsEnabled = true;
                    btn.Background = Brushes.SkyBlue;
                }
            }

        }

        /// <summary>
        /// Resets all borders first so marks from an earlier response don't linger. A TextBox is
        /// matched by its name minus the first three characters, e.g. txtName against the key Name.
        /// Every TextBox the window lists therefore needs a name at least three characters long, or
        /// Substring throws. A ComboBox is matched by its full name.
        /// </summary>
        private void DisplayErrors(Response response)
        {

            ClearErrors();
            if (_window == null)
                return;
            List<object> lst = _window.GetControles();
            var errors = response.Errors;
            foreach (var item in lst)
            {
                if (item is TextBox textBox && errors.ContainsKey(textBox.Name.Substring(3)))
                    textBox.BorderBrush = Brushes.Red;
                if (item is ComboBox comboBox && errors.ContainsKey(comboBox.Name))
                    comboBox.BorderBrush = Brushes.Red;
            }
        }
        /// <summary>
        /// Grey is the reset colour for every TextBox and ComboBox; without a window nothing
        /// happens.
        /// </summary>
        public void ClearErrors()
        {
            if (_window != null)
            {
                foreach (var item in _window.GetControles())
                {
                    if (item is TextBox textBox)
                        textBox.BorderBrush = Brushes.Gray;
                    if (item is ComboBox comboBox)
                        comboBox.BorderBrush = Brushes.Gray;

                }
            }
        }

        /// <summary>
        /// Writes the log entry first, then shows a message; model and exception may both be null.
        /// </summary>
        public void LogError(string invoker, object model = null, Exception exception = null)
        {
            WriteErrorLog(invoker, model, exception);
            DisplayErrorMessage(exception);
        }

        /// <summary>
        /// For callers that show their own message, as TakeBackup does.
        /// </summary>
        public void LogErrorWithoutDisplayMessage(string invoker, object model, Exception exception)
        {
            WriteErrorLog(invoker, model, exception);
        }

        /// <summary>
        /// Each entry is a timestamped line with the invoker, a model line, the exception's
        /// ToString and an 80-dash separator; a null model or exception leaves its part empty.
        /// </summary>
        private static void WriteErrorLog(string invoker, object model, Exception exception)
        {
            try
            {
                // Logs go to one file per day under LocalApplicationData\IxdaLor\ERP\logs. The
                // model is written with its ToString().
                var directory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "IxdaLor", "ERP", "logs");
                Directory.CreateDirectory(directory);
                var file = Path.Combine(directory, $"errors-{DateTime.Now:yyyy-MM-dd}.log");
                var sb = $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss}] {invoker}{Environment.NewLine}model: {model}{Environment.NewLine}{exception}{Environment.NewLine}{new string('-', 80)}{Environment.NewLine}";
                File.AppendAllText(file, sb, Encoding.UTF8);
            }
            catch
            {
                // logging must never throw back into the caller
            }
        }
        /// <summary>
        /// A message about a backup made on a different server version gets its own translated
        /// explanation plus the raw text. Anything else, null included, goes to UserFacingError
        /// with the server parsed from the connection string.
        /// </summary>
        private void DisplayErrorMessage(Exception ex)
        {
            if (ex != null && ex.Message.Contains("The database was backed up on a server running version"))
            {
                MessageBox.Show(Localization.TranslationSource.Instance["BackupVersionIncompatibleMessage"] + Environment.NewLine + ex.Message);
                return;
            }

            MessageBox.Show(IxdaLor.ERP.Wpf.Helpers.UserFacingError.Describe(ex, IxdaLor.ERP.Wpf.Helpers.UserFacingError.ServerFrom(_connectionString)));
        }
        /// <summary>
        /// Returns true in both cases. With no active session id it starts the session flow through
        /// SesionFormViewModel without awaiting it, so the session may not exist yet when this
        /// returns.
        /// </summary>
        public bool IsSessionOpen()
        {
            if (ERPSettingProperty.ActiveSessionId != Guid.Empty)
                return true;
            var vm = new SesionFormViewModel();
            vm.SafeStartSessionAsync();
            return true;
        }

        /// <summary>
        /// Only checks the id; an empty Guid means no session.
        /// </summary>
        public bool IsSessionOpenWithOutMessage()
        {
            if (ERPSettingProperty.ActiveSessionId != Guid.Empty)
                return true;
            return false;
        }
        /// <summary>
        /// Runs the action through TaskProvider inside CallAsync, so a DbUpdateException escaping
        /// it leads to up to five more attempts. Whatever still escapes is logged and shown via
        /// LogError, with the delegate's target as invoker and its method name as model. It is
        /// never rethrown, so callers cannot tell success from failure.
        /// </summary>
        public async Task SafeExcuteAsync(Func<Task> action)
        {
            try
            {
                await CallAsync(async () =>
                {
                    await TaskProvider.Instance.SafeExcuteAsync(action);
                    // Task.FromResult(true) only gives CallAsync a value to return.
                    return await Task.FromResult(true);
                });
            }
            catch (Exception e)
            {
                LogError($"SafeExcuteAsync path : {action.Target}", action.Method.Name.ToString(), e);
            }
        }

        /// <summary>
        /// Same flow as the parameterless overload; the same parameter is passed on every retry.
        /// </summary>
        public async Task SafeExcuteAsync<T>(Func<T, Task> action, T parameter)
        {
            try
            {
                await CallAsync(async () =>
                {
                    await TaskProvider.Instance.SafeExcuteAsync(action, parameter);
                    return await Task.FromResult(true);
                });
            }
            catch (Exception e)
            {
                LogError($"SafeExcuteAsync path : {action.Target}", action.Method.Name.ToString(), e);
            }
        }

        /// <summary>
        /// Each retry passes the same idempotentId and parameter as the first attempt.
        /// </summary>
        public async Task SafeExcuteAsync<T>(Func<Guid, T, Task> action, Guid idempotentId, T parameter)
        {
            try
            {
                await CallAsync(async () =>
                {
                    await TaskProvider.Instance.SafeExcuteAsync(action, idempotentId, parameter);
                    return await Task.FromResult(true);
                });
            }
            catch (Exception e)
            {
                LogError($"SafeExcuteAsync path : {action.Target}", action.Method.Name.ToString(), e);
            }
        }

        #region File & Image

        /// <summary>
        /// Access to the specified image path from one directory
        /// </summary>
        /// <param name="sourcePath">Source path</param>
        /// <param name="destPath">Destination path</param>
        public void ImageCopy(string sourcePath, string destPath)
        {
            // source stays empty until the path is rebuilt, so an early failure logs an empty
            // model.
            string source = string.Empty;

            try
            {
                //value is unexisted
                if (string.IsNullOrWhiteSpace(sourcePath))
                    return;
                if (!Directory.Exists(_imagePath))
                {
                    Directory.CreateDirectory(_imagePath);
                    var di = new FileInfo(_imagePath);
                    di.IsReadOnly = false;
                }
                var driveLetter = new Uri(sourcePath).LocalPath[0];
                source = sourcePath.Split(':').Last();

                source = driveLetter + ":" + source;
                // A missing source is skipped silently. File.Copy does not overwrite, so an
                // existing destPath throws, and that is logged and shown.
                if (File.Exists(source))
                {
                    File.Copy(source, destPath);
                }
            }
            catch (Exception e)
            {
                LogError($"ERPServices / ImageCopy ", source, e);
            }
        }
        public void ImageDelete(string sourcePath)
        {
            try
            {
                //value is unexisted
                if (string.IsNullOrWhiteSpace(sourcePath))
                    return;
                if (!Directory.Exists(_imagePath))
                {
                    Directory.CreateDirectory(_imagePath);
                    var di = new FileInfo(_imagePath);
                    di.IsReadOnly = false;
                }
                //Get the extension
                var extention = sourcePath.Split('.').Last();


                // Deletes only when the path is not a directory; errors are logged and shown with
                // the path as model.
                if (!Directory.Exists(sourcePath))
                    File.Delete(sourcePath);
            }
            catch (Exception e)
            {
                LogError($"ERPServices / ImageDelete ", sourcePath, e);
            }


        }
        /// <summary>
        /// displaying windows dialog for open image
        /// </summary>
        /// <returns>BitmapImage</returns>
        public BitmapImage ShowImigeDiloge()
        {


            // Returns a BitmapImage loaded from the chosen file's URI, or null on cancel; the
            // filter offers JPG and PNG as separate entries.
            op.Title = "Select a picture";
            op.Filter =
                "jpg Filter(*.jpg)|*.jpg|" +
                "PNG Filter(*.png)|*.png ";

            if (op.ShowDialog() == true)
            {

                return new BitmapImage(new Uri(op.FileName));
            }
            return null;
        }
        public BitmapImage LoadBitmapImage(string StrimageData)
        {
            // Convert.FromBase64String throws on null or malformed text, so the check below only
            // catches an empty string, which decodes to zero bytes.
            byte[] imgdata = Convert.FromBase64String(StrimageData);
            if (imgdata == null || imgdata.Length == 0)
                return null;
            BitmapImage myBitmapImage = new BitmapImage();
            using (MemoryStream stream = new MemoryStream(imgdata))
            {
                stream.Position = 0;
                myBitmapImage.BeginInit();
                myBitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                // OnLoad makes EndInit read the whole stream, so it can be disposed afterwards;
                // Freeze lets the image be used from other threads.
                myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                myBitmapImage.UriSource = null;
                myBitmapImage.StreamSource = stream;
                myBitmapImage.EndInit();
            }
            myBitmapImage.Freeze();

            return myBitmapImage;
        }
        /// <summary>
        /// Re-encodes the image as JPEG and returns it as Base64; a null image gives null.
        /// </summary>
        public string GetstringFromImage(BitmapImage imageSource)
        {
            string base64 = null;
            if (imageSource != null)
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    var jpegEncoder = new JpegBitmapEncoder();
                    jpegEncoder.Frames.Add(BitmapFrame.Create(imageSource));
                    jpegEncoder.Save(stream);
                    base64 = Convert.ToBase64String(stream.ToArray());


                }
            }

            return base64;
        }
        /// <summary>
        /// Uses the same shared dialog but returns the path instead of an image; null on cancel.
        /// </summary>
        public string OpenImageDialog()
        {
            op.Title = "Select a picture";
            op.Filter =
                "jpg Filter(*.jpg)|*.jpg|" +
                "PNG Filter(*.png)|*.png ";

            if (op.ShowDialog() == true)
            {
                return op.FileName;
            }
            return null;
        }
        /// <summary>
        /// استخراج اسم المسار
        /// </summary>
        /// <returns></returns>
        public string ShowEmportDiloge()
        {
            // Stays empty if the user cancels; otherwise becomes the full path of the chosen .xls
            // or .xlsx file.
            string outputFile = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = TranslationSource.Instance["ChooseExcelFileDialogTitle"];
            openFileDialog.Filter = "Excel Files|*.xls;*.xlsx";
            if (openFileDialog.ShowDialog().Value)
            {

                outputFile = Path.GetFullPath(openFileDialog.FileName);
            }
            return outputFile;

        }
        /// <summary>
        /// Returns the chosen .xlsx path, also kept in _path; cancel gives an empty string.
        /// </summary>
        public string ShowExportDiloge()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            //Set the Initial path and filter
            saveFileDialog.InitialDirectory = Convert.ToString(Environment.SpecialFolder.MyDocuments);
            saveFileDialog.Filter = "(*.Xlsx)|*.Xlsx";
            saveFileDialog.FilterIndex = 1;

            //Check for dialog closing state
            if (saveFileDialog.ShowDialog() == true)
            {
                _path = saveFileDialog.FileName;
                return _path;
            }
            // If the dialog is cancelled, an empty string is returned.
            return "";
        }
        /// <summary>
        /// The chosen name gets a timestamp before its extension, e.g. erp.bak becomes
        /// erp_yyyy_MM_dd_HH_mm_ss.bak with the current time filled in, so backups taken in
        /// different seconds land in different files. The result is also stored in _path.
        /// </summary>
        public string ShowBackupDiloge()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            //Set the Initial path and filter
            saveFileDialog.InitialDirectory = Convert.ToString(Environment.SpecialFolder.MyDocuments);
            saveFileDialog.Filter = "(*.bak)|*.bak";
            saveFileDialog.FilterIndex = 1;

            //Check for dialog closing state
            if (saveFileDialog.ShowDialog() == true)
            {
                // Uri.LocalPath normalises the dialog's name to a local path before it is split
                // into folder, name and extension.
                var selectedPath = new Uri(saveFileDialog.FileName).LocalPath;
                _path = Path.Combine(Path.GetDirectoryName(selectedPath),
                Path.GetFileNameWithoutExtension(selectedPath) + DateTime.Now.ToString("_yyyy_MM_dd_HH_mm_ss") + Path.GetExtension(selectedPath));
                return _path;
            }
            return "";
        }
        /// <summary>
        /// WinForms folder picker, disposed by the using block; returns an empty string on cancel.
        /// </summary>
        public string ShowFolderBrowserDialog()
        {
            string filePath = string.Empty;

            using (WF.FolderBrowserDialog dialog = new WF.FolderBrowserDialog())
            {
                if (dialog.ShowDialog() == WF.DialogResult.OK)
                {
                    filePath = dialog.SelectedPath;

                }
            }
            return filePath;
        }
        /// <summary>
        /// Like ShowBackupDiloge but for .xlsx, with the same timestamp suffix; ShowExportDiloge
        /// keeps the chosen name unchanged.
        /// </summary>
        public string ShowExcelPathDiloge()
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            //Set the Initial path and filter
            saveFileDialog.InitialDirectory = Convert.ToString(Environment.SpecialFolder.MyDocuments);
            saveFileDialog.Filter = "(*.Xlsx)|*.Xlsx";
            saveFileDialog.FilterIndex = 1;

            //Check for dialog closing state
            if (saveFileDialog.ShowDialog() == true)
            {
                var selectedPath = new Uri(saveFileDialog.FileName).LocalPath;
                _path = Path.Combine(Path.GetDirectoryName(selectedPath),
                Path.GetFileNameWithoutExtension(selectedPath) + DateTime.Now.ToString("_yyyy_MM_dd_HH_mm_ss") + Path.GetExtension(selectedPath));

                return _path;
            }
            return "";
        }
        /// <summary>
        /// BACKUP TO DISK is executed by SQL Server, so path is a location on the database server's
        /// machine and must be writable by its service account. Success shows a confirmation. Any
        /// failure is logged, shown with the path and the innermost exception message, and returns
        /// false.
        /// </summary>
        public bool TakeBackup(string path)
        {
            bool status = true;
            string database = GetDatabaseName();
            try
            {
                using (var context = NewDbContext())
                {
                    // Closing brackets are doubled so the name stays one bracketed identifier,
                    // e.g. a]b becomes [a]]b].
                    var quotedDatabase = database.Replace("]", "]]");
                    // Embed the database name directly in the BACKUP/RESTORE statements
                    // so the single ADO.NET statement still targets the correct database
                    // even under connection pooling.
                    context.Database.ExecuteSqlRaw($"USE [{quotedDatabase}]; BACKUP DATABASE [{quotedDatabase}] TO DISK = {{0}} WITH CHECKSUM;", path);
                    // Re-reads the new file and checks its checksums, so a damaged backup fails
                    // here instead of reporting success.
                    context.Database.ExecuteSqlRaw("RESTORE VERIFYONLY FROM DISK = {0} WITH CHECKSUM;", path);
                }
                DisplayMessage(Messages.CreateBackup);
            }
            catch (Exception e)
            {
                LogErrorWithoutDisplayMessage("TakeBackup", path, e);
                DisplayMessage($@"{Messages.ThisPathDontHavePermissionChoosAnotherOne}{Environment.NewLine}{Environment.NewLine}{path}{Environment.NewLine}{Environment.NewLine}{e.GetBaseException().Message}");
                status = false;
            }
            return status;
        }
        public string ShowRestoreDiloge()
        {
            // Stays empty on cancel; otherwise becomes the full path of the chosen .bak file.
            string outputFile = "";
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = TranslationSource.Instance["ChooseBackupFileDialogTitle"];
            openFileDialog.Filter = "(*.bak)|*.bak";
            if (openFileDialog.ShowDialog().Value)
            {
                outputFile = Path.GetFullPath(openFileDialog.FileName);
            }
            return outputFile;
        }
        /// <summary>
        /// Returns what follows the first '=' in the first ';'-separated segment containing
        /// "database" in any case, e.g. Server=.;Database=Erp;Trusted_Connection=True gives Erp.
        /// Spaces are kept and Initial Catalog is not recognised; with no match the result is
        /// empty.
        /// </summary>
        public string GetDatabaseName()
        {
            var segments = _connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var segment in segments)
            {
                if (segment.ToLower().Contains("database"))
                    return segment.Substring(segment.IndexOf("=") + 1);
            }
            return string.Empty;
        }
        /// <summary>
        /// Same scan for "server" or "data source". The test looks at the whole segment, value
        /// included, so the first segment mentioning either word wins, e.g. Data
        /// Source=.\SQLEXPRESS;Database=Erp gives .\SQLEXPRESS.
        /// </summary>
        public string GetDataSource()
        {

            var segments = _connectionString.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var segment in segments)
            {
                if (segment.ToLower().Contains("server") || segment.ToLower().Contains("data source"))
                    return segment.Substring(segment.IndexOf("=") + 1);
            }
            return string.Empty;
        }
        public string GetSqlServerConnectionString()
        {
            return _connectionString;
        }
        /// <summary>
        /// Encodes the image as BMP into the stream, loads that into a System.Drawing bitmap and
        /// hands a copy to Bitmap2Byte, so the bytes returned are JPEG. A null image returns null.
        /// </summary>
        public byte[] BitmapImage2byte(BitmapImage bitmapImage)
        {
            using (MemoryStream outStream = new MemoryStream())
            {
                BitmapEncoder enc = new BmpBitmapEncoder();
                if (enc == null || bitmapImage == null)
                {
                    return null;
                }
                enc.Frames.Add(BitmapFrame.Create(bitmapImage));
                enc.Save(outStream);
                D::Bitmap bitmap = new D::Bitmap(outStream);
                return Bitmap2Byte(new D::Bitmap(bitmap));


            }
        }


        #endregion

        /// <summary>
        /// Saves a copy rather than the given bitmap and returns its JPEG bytes; null in gives null
        /// out.
        /// </summary>
        public byte[] Bitmap2Byte(D::Bitmap bitma)
        {
            if (bitma == null)
            {
                return null;
            }
            using (var bitmap = new D::Bitmap(bitma))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    bitmap.Save(ms, D::Imaging.ImageFormat.Jpeg);
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// OnLoad reads all bytes during EndInit, which is why the stream can be disposed before
        /// the image is used. The image is not frozen, so it stays tied to the thread that created
        /// it.
        /// </summary>
        public BitmapImage ToImage(byte[] array)
        {
            if (array == null)
            {
                return null;
            }
            using (var ms = new System.IO.MemoryStream(array))
            {
                BitmapImage image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = ms;
                image.EndInit();
                return image;
            }
        }

        public BitmapImage LoadBitmapImage()
        {
            BitmapImage myBitmapImage = new BitmapImage();
            using (MemoryStream stream = new MemoryStream())
            {
                stream.Position = 0;
                myBitmapImage.BeginInit();
                myBitmapImage.CreateOptions = BitmapCreateOptions.PreservePixelFormat;
                myBitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                myBitmapImage.UriSource = null;
                myBitmapImage.StreamSource = stream;
                myBitmapImage.EndInit();
            }
            myBitmapImage.Freeze();

            return myBitmapImage;
        }
        /// <summary>
        /// Round-trips through a BMP stream; the rewind to position 0 is needed because Save leaves
        /// the stream at its end. A null bitmap or any exception returns null. Bitmap2BitmapImage
        /// does the same.
        /// </summary>
        public BitmapImage BitmapToImageSource(D::Bitmap bitmap)
        {
            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    if (bitmap == null)
                    {
                        return null;
                    }
                    bitmap.Save(memory, D::Imaging.ImageFormat.Bmp);
                    memory.Position = 0;
                    BitmapImage bitmapimage = new BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();

                    return bitmapimage;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
        public static string GetCompanyImage()
        {
            if (string.IsNullOrWhiteSpace(ERPSettingProperty.CompanyImage))
                return "";
            return new Uri(ERPSettingProperty.CompanyImage).AbsoluteUri;
        }

        /// <summary>
        /// Same steps and results as BitmapToImageSource.
        /// </summary>
        public BitmapImage Bitmap2BitmapImage(D::Bitmap bitmap)
        {
            try
            {
                using (MemoryStream memory = new MemoryStream())
                {
                    if (bitmap == null)
                    {
                        return null;
                    }
                    bitmap.Save(memory, D::Imaging.ImageFormat.Bmp);
                    memory.Position = 0;
                    BitmapImage bitmapimage = new BitmapImage();
                    bitmapimage.BeginInit();
                    bitmapimage.StreamSource = memory;
                    bitmapimage.CacheOption = BitmapCacheOption.OnLoad;
                    bitmapimage.EndInit();

                    return bitmapimage;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a System.Drawing bitmap of the chosen file, or null on cancel; the bitmap is the
        /// caller's to dispose.
        /// </summary>
        public D::Bitmap ShowBitmapeDiloge()
        {


            op.Title = "Select a picture";
            op.Filter =
                "jpg Filter(*.jpg)|*.jpg|" +
                "PNG Filter(*.png)|*.png ";


            if (op.ShowDialog() == true)
            {
                return new D::Bitmap(op.FileName);
            }
            return null;
        }

        /// <summary>
        /// اظهار صندوق نافذة الصور وابقاؤها
        /// </summary>
        /// <returns>نص</returns>
        public string ShowImigeDilogeGetString64()
        {
            // Returns the file's own bytes as Base64 with no re-encoding, unlike
            // GetstringFromImage; null on cancel.
            op.Title = "Select a picture";
            op.Filter =
                "jpg Filter(*.jpg)|*.jpg|" +
                "PNG Filter(*.png)|*.png ";


            if (op.ShowDialog() == true)
            {
                byte[] imageArray = File.ReadAllBytes(op.FileName);
                return Convert.ToBase64String(imageArray);
            }
            return null;
        }

        public D::Image ShowBitmapDiloge()
        {


            op.Title = "Select a picture";
            op.Filter =
                "jpg Filter(*.jpg)|*.jpg|" +
                "PNG Filter(*.png)|*.png ";

            if (op.ShowDialog() == true)
            {

                // Image.FromFile keeps the file locked until the returned image is disposed.
                return D::Image.FromFile(op.FileName);

            }
            return null;
        }
        /// <summary>
        /// Loads background.png from the application's resources; any failure, such as a missing
        /// resource, gives null instead of an exception.
        /// </summary>
        public ImageBrush GetImageBrush()
        {
            try
            {
                var uri = new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute);
                ImageBrush myBrush = new ImageBrush(new BitmapImage(uri));
                myBrush.Opacity = 1f;

                return myBrush;

            }
            catch (Exception)
            {
                return null;
            }


        }
        /// <summary>
        /// Leaves imagePath alone when it is blank. Otherwise it replaces it with a name in the
        /// Images folder built from the time and the extension of sourcePath, e.g. a.png gives
        /// Images\yyyy_MM_dd_hh_mm_ss.png with the time filled in. Two calls in the same second
        /// produce the same name.
        /// </summary>
        public void SetImagePath(ref string imagePath, string sourcePath)
        {
            if (string.IsNullOrWhiteSpace(imagePath))
                return;

            var timestampName = "\\" + DateTime.Now.ToString("yyyy_MM_dd_hh_mm_ss");
            var extention = Path.GetExtension(sourcePath);
            //Destination file name concatenation
            imagePath = _imagePath + timestampName + extention;
        }

        /// <summary>
        /// Builds a numeric string with exactly NumberOfBarcode digits. It starts from four digits,
        /// Next(0, 9999) formatted with D4, then appends one digit from 0 to 8 at a time or drops
        /// leading characters until the length matches. For 6, 0427 grows to 04273 and then 042738;
        /// for 3 it loses its first character and becomes 427.
        /// </summary>
        public string GenerateUniqueRandomNumbers()
        {
            byte NumberOfBarcode = ERPSettingProperty.NumberOfBarcode;

            Random random = new Random();
            string randomNumber = random.Next(0, 9999).ToString("D4");

            while (true)
            {
                if (randomNumber.ToString().Length == NumberOfBarcode)
                    return randomNumber;
                if (randomNumber.ToString().Length < NumberOfBarcode)
                    randomNumber += random.Next(0, 9).ToString();
                else if (randomNumber.ToString().Length > NumberOfBarcode)
                    randomNumber = randomNumber.Substring(1);
            }
        }

        /// <summary>
        /// The WPF keyboard is tried first. Only if creating or showing it throws is osk.exe from
        /// the system folder started. If that file is missing or fails to start, a translated
        /// message is shown.
        /// </summary>
        public void DisplayWindowsKeyboard()
        {
            // الطريقة الأولى: نافذة WPF مُخصّصة.
            try
            {
                var kb = new IxdaLor.ERP.Wpf.Controls.TouchScreenKeyboard
                {
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    Topmost = true,
                    // لا تسرق التركيز من حقل الإدخال الذي يكتب فيه المستخدم
                    ShowActivated = false
                };
                kb.Loaded += (s, e) =>
                {
                };
                kb.Show();
                return;
            }
            catch (Exception)
            {
                // تابعت إلى الطريقة الثانية
            }

            // الطريقة الثانية: لوحة Windows نفسها (osk.exe) — ستظهر لو توفّرت.
            try
            {
                var oskPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), "osk.exe");
                if (File.Exists(oskPath))
                {
                    Process.Start(oskPath);
                }
                else
                {
                    DisplayMessage(TranslationSource.Instance["OnScreenKeyboardNotFoundMessage"]);
                }
            }
            catch (Exception)
            {
                DisplayMessage(TranslationSource.Instance["OnScreenKeyboardNotFoundMessage"]);
            }

        }
        /// <summary>
        /// async void, so nothing can await it, and any error is swallowed. Before Loading has run
        /// the field is null and the call does nothing.
        /// </summary>
        public async void EndLoading()
        {
            try
            {
                await Task.CompletedTask;
                loading.EndLoadinge();

            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Each call makes a new Loading window with the shared logger and replaces the field, so
        /// EndLoading acts only on the most recent one.
        /// </summary>
        public async Task Loading(string message = "")
        {
            loading = new Loading(logger);
            await loading.Loadinge(message);

        }
    }
}

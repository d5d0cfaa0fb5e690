/*
 * Activation dialog that shows this machine's fingerprint and the reason activation failed. It
 * lets the user copy the fingerprint and import a license file or an attestation file into a
 * per-user data folder. It closes with one of four outcomes: retry, rebind with a token, reset
 * activation, or exit. The caller reads the outcome from DialogResult and the Should* flags once
 * the dialog has closed. The static path helpers first look in the LocalApplicationData folder and
 * fall back to the executable's folder, so they can also be used without opening the window.
 */
using System;
using System.IO;
using System.Windows;
using Microsoft.Win32;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.View.Licensing
{
    public partial class ActivationWindow : Window
    {
        private const string LicenseFileName = "license.lic";
        private const string AttestationFileName = "customer-attestation.lict";

        /// <summary>
        /// Each read calls EnsureDataDir, so the folder exists before any copy to or existence
        /// check on this path.
        /// </summary>
        public static string ExpectedLicensePath => Path.Combine(EnsureDataDir(), LicenseFileName);
        public static string ExpectedAttestationPath => Path.Combine(EnsureDataDir(), AttestationFileName);

        /// <summary>
        /// Returns %LOCALAPPDATA%\IxdaLor\ERP. Directory.CreateDirectory does nothing if the folder
        /// already exists, so it is safe to call on every access.
        /// </summary>
        private static string EnsureDataDir()
        {
            var appData = System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
            string dir = Path.Combine(appData, "IxdaLor", "ERP");
            Directory.CreateDirectory(dir);
            return dir;
        }
        /// <summary>
        /// These paths beside the executable are only read as fallbacks. The import handlers never
        /// write here.
        /// </summary>
        private static string LegacyBesideExeLicensePath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LicenseFileName);
        private static string LegacyBesideExeAttestationPath => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, AttestationFileName);

        /// <summary>
        /// Checks the data folder first, then the executable folder. If neither file exists, it
        /// still returns the data-folder path, so callers must check for the file themselves.
        /// </summary>
        public static string FindExistingLicensePath()
        {
            if (File.Exists(ExpectedLicensePath)) return ExpectedLicensePath;
            if (File.Exists(LegacyBesideExeLicensePath)) return LegacyBesideExeLicensePath;
            return ExpectedLicensePath;
        }

        public static string FindExistingAttestationPath()
        {
            if (File.Exists(ExpectedAttestationPath)) return ExpectedAttestationPath;
            if (File.Exists(LegacyBesideExeAttestationPath)) return LegacyBesideExeAttestationPath;
            return ExpectedAttestationPath;
        }

        /// <summary>
        /// These flags all start false and are set only just before the dialog closes.
        /// SuppliedRebindToken is set only together with ShouldRebind.
        /// </summary>
        public bool ShouldRetry { get; private set; }
        public bool ShouldRebind { get; private set; }
        public string? SuppliedRebindToken { get; private set; }
        public bool ShouldResetActivation { get; private set; }

        public ActivationWindow(string currentFingerprint, string failureMessage)
        {
            InitializeComponent();

            // If the fingerprint is blank, a localized notice is shown instead, and the copy
            // button would then copy that notice.
            FingerprintText.Text = string.IsNullOrWhiteSpace(currentFingerprint)
                ? TranslationSource.Instance["FingerprintReadFailedText"]
                : currentFingerprint;

            if (!string.IsNullOrWhiteSpace(failureMessage))
            {
                StatusMessage.Text = string.Format(
                    TranslationSource.Instance["ActivationFailureReasonFormat"], failureMessage);
            }
        }

        private void CopyButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Clipboard access can throw, for example when another process holds the
                // clipboard. The error is reported in red rather than crashing the dialog.
                Clipboard.SetText(FingerprintText.Text);
                ShowResult(TranslationSource.Instance["FingerprintCopiedMessage"], success: true);
            }
            catch (Exception ex)
            {
                ShowResult(string.Format(TranslationSource.Instance["CopyFailedFormat"], ex.Message), success: false);
            }
        }

        private void ImportButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Title = TranslationSource.Instance["ChooseLicenseFileDialogTitle"],
                Filter = "License files (*.lic)|*.lic|All files (*.*)|*.*",
                CheckFileExists = true
            };

            // ShowDialog returns a nullable bool, so Cancel (false) and a missing result (null)
            // both leave the dialog unchanged.
            if (dialog.ShowDialog(this) != true)
                return;

            try
            {
                // The file is always copied into the data folder, overwriting any earlier copy.
                // Because the lookup checks the data folder first, the imported copy then takes
                // priority over a file beside the executable.
                File.Copy(dialog.FileName, ExpectedLicensePath, overwrite: true);
                ShowResult(string.Format(TranslationSource.Instance["LicenseImportedFormat"], ExpectedLicensePath),
                    success: true);
            }
            catch (Exception ex)
            {
                ShowResult(string.Format(TranslationSource.Instance["FileCopyFailedFormat"], ex.Message), success: false);
            }
        }

        private void ImportAttestationButton_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog
            {
                Title = TranslationSource.Instance["ChooseAttestationFileDialogTitle"],
                Filter = "Attestation files (*.lict)|*.lict|All files (*.*)|*.*",
                CheckFileExists = true
            };

            if (dialog.ShowDialog(this) != true)
                return;

            try
            {
                // The attestation is copied into the data folder just like the license, but the
                // user is also shown notes about using it and retrying.
                File.Copy(dialog.FileName, ExpectedAttestationPath, overwrite: true);
                ShowResult(
                    string.Format(TranslationSource.Instance["AttestationImportedFormat"], ExpectedAttestationPath)
                    + "\n" + TranslationSource.Instance["AttestationImportedOnceNote"]
                    + TranslationSource.Instance["AttestationImportedRetryNote"],
                    success: true);
            }
            catch (Exception ex)
            {
                ShowResult(string.Format(TranslationSource.Instance["FileCopyFailedFormat"], ex.Message), success: false);
            }
        }

        private void RetryButton_Click(object sender, RoutedEventArgs e)
        {
            ShouldRetry = true;
            // DialogResult can only be set on a window opened with ShowDialog, and true tells the
            // caller to act on the flag just set.
            DialogResult = true;
            Close();
        }

        private void RebindButton_Click(object sender, RoutedEventArgs e)
        {
            // Text that is empty or only whitespace is rejected and the dialog stays open. Any
            // other text is stored trimmed.
            var token = RebindTokenText.Text?.Trim() ?? "";
            if (token.Length == 0)
            {
                ShowResult(TranslationSource.Instance["EnterRebindTokenFirstMessage"], success: false);
                return;
            }
            SuppliedRebindToken = token;
            ShouldRebind = true;
            DialogResult = true;
            Close();
        }

        private void ExitButton_Click(object sender, RoutedEventArgs e)
        {
            ShouldRetry = false;
            ShouldRebind = false;
            // A false result marks a plain exit, and the retry and rebind flags are cleared before
            // closing.
            DialogResult = false;
            Close();
        }

        private void ResetActivationButton_Click(object sender, RoutedEventArgs e)
        {
            var t = TranslationSource.Instance;
            var message = t["ResetActivationWarningIntro"] + "\n\n"
                + t["ResetActivationWhenToUse"]
                + t["ResetActivationNewAttestationNote"] + "\n\n"
                + t["ResetActivationKeepsCompanyData"] + "\n\n"
                + t["AreYouSureQuestion"];

            // Any answer other than Yes leaves the dialog open and every flag unchanged.
            var confirm = MessageBox.Show(
                message,
                t["ResetActivationConfirmTitle"],
                MessageBoxButton.YesNo,
                MessageBoxImage.Warning);

            if (confirm != MessageBoxResult.Yes) return;

            ShouldResetActivation = true;
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Shared by all the handlers to report an outcome inline. The text turns green on success
        /// and red on failure, and is made visible.
        /// </summary>
        private void ShowResult(string message, bool success)
        {
            ResultMessage.Text = message;
            ResultMessage.Foreground = success
                ? System.Windows.Media.Brushes.DarkGreen
                : System.Windows.Media.Brushes.DarkRed;
            ResultMessage.Visibility = Visibility.Visible;
        }
    }
}

/*
 * Manages the help video registry: each video belongs to a screen and a domain, and its file is
 * copied under a root folder kept in the settings store. LoadAsync reads that root and then calls
 * ReloadAsync, which fetches every registration, works out each row's expected path and whether
 * the file exists, and rebuilds the screen list with per-screen video counts. The form fields
 * ScreenKey, Domain and RootPath make up TargetFolder, and setting ScreenKey also syncs the screen
 * combo and seeds keywords. Browsing copies the picked files into TargetFolder, then fills the
 * form for one file or registers them all for several. Saving creates or edits depending on the
 * state LoadSelectedIntoForm sets, moves the file when an edit changes its path, and resets the
 * form and reloads after every successful write.
 */
#nullable disable
using MahApps.Metro.Controls.Dialogs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Win32;
using IxdaLor.ERP.Application.Business;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Constants;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Help;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Media.Effects;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Settings.HelpVideo
{
    public class IndexViewModel : NotifyPropertyChanged
    {
        /// <summary>
        /// Settings key for the root folder; LoadAsync reads it and SaveSettingsAsync writes it.
        /// </summary>
        private const string RootPathSettingKey = "HelpVideo.RootPath";
        /// <summary>
        /// Serves both as the initial RootPath and as the fallback passed to the settings lookup
        /// when nothing is stored.
        /// </summary>
        private const string DefaultRootPath = "D:\\HelpVideos";

        private readonly ERPServices _services;
        private readonly ISettingsService _settings;
        /// <summary>
        /// Id of the registration loaded by EditCommand; while it is non-null SaveAsync calls
        /// EditAsync instead of CreateAsync, and ResetForm clears it.
        /// </summary>
        private Guid? _editingId;
        /// <summary>
        /// Full path the file had when the row was loaded for editing, built with the RootPath of
        /// that moment, so RelocateFile can move the file after the edit is saved.
        /// </summary>
        private string _editingOriginalPath;

        public ObservableCollection<GridRow> Videos { get; } = new ObservableCollection<GridRow>();
        public ObservableCollection<HelpScreenOption> Screens { get; } = new ObservableCollection<HelpScreenOption>();

        /// <summary>
        /// Built once from every enum value paired with its display name, for the category combo;
        /// Domains below does the same for ActivityDomain.
        /// </summary>
        public IReadOnlyList<Settings.AutoReorder.EnumOption<HelpVideoCategory>> Categories { get; } =
            Enum.GetValues<HelpVideoCategory>().Select(c => new Settings.AutoReorder.EnumOption<HelpVideoCategory>(c, c.DisplayName())).ToList();
        public IReadOnlyList<Settings.AutoReorder.EnumOption<ActivityDomain>> Domains { get; } =
            Enum.GetValues<ActivityDomain>().Select(d => new Settings.AutoReorder.EnumOption<ActivityDomain>(d, d.DisplayName())).ToList();

        /// <summary>
        /// Unfiltered screen list from the catalog; Screens is only the filtered view that
        /// FilterScreens rebuilds from it.
        /// </summary>
        private readonly List<HelpScreenOption> _allScreens = new List<HelpScreenOption>();

        /// <summary>
        /// GetRequiredService throws if no ISettingsService is registered, so the view model can
        /// only be built after the service provider is set up.
        /// </summary>
        public IndexViewModel()
        {
            _services = new ERPServices();
            _settings = ServiceProviderHelper.ServiceProvider.GetRequiredService<ISettingsService>();
            SaveCommand = new RelayCommand(SaveAsync);
            NewCommand = new RelayCommand(ResetForm);
            EditCommand = new RelayCommand(LoadSelectedIntoForm);
            DeleteCommand = new RelayCommand(DeleteAsync);
            SaveSettingsCommand = new RelayCommand(SaveSettingsAsync);
            BrowseCommand = new RelayCommand(BrowseAndCopyAsync);
            OpenFolderCommand = new RelayCommand(OpenTargetFolder);
        }

        public RelayCommand SaveCommand { get; }
        public RelayCommand NewCommand { get; }
        public RelayCommand EditCommand { get; }
        public RelayCommand DeleteCommand { get; }
        public RelayCommand SaveSettingsCommand { get; }
        public RelayCommand BrowseCommand { get; }
        public RelayCommand OpenFolderCommand { get; }

        #region Selection

        private GridRow _selectedVideo;
        public GridRow SelectedVideo
        {
            get => _selectedVideo;
            set { _selectedVideo = value; OnPropertyChange(this, nameof(SelectedVideo)); }
        }

        private HelpScreenOption _selectedScreen;
        public HelpScreenOption SelectedScreen
        {
            get => _selectedScreen;
            set
            {
                _selectedScreen = value;
                OnPropertyChange(this, nameof(SelectedScreen));
                // A null selection sets the key to empty. The ScreenKey setter then calls
                // SyncSelectedScreen, which finds this same instance and returns early, so the two
                // setters don't loop.
                ScreenKey = value?.Key ?? string.Empty;
            }
        }

        #endregion

        #region Form fields

        private string _screenKey;
        public string ScreenKey
        {
            get => _screenKey;
            set
            {
                _screenKey = value;
                OnPropertyChange(this, nameof(ScreenKey));
                // TargetFolder is derived from ScreenKey, so bindings to it must be told as well.
                OnPropertyChange(this, nameof(TargetFolder));
                // The combo is synced first, then keywords are seeded for the new screen.
                SyncSelectedScreen();
                SeedKeywordsFromScreen();
            }
        }

        private string _title;
        public string Title { get => _title; set { _title = value; OnPropertyChange(this, nameof(Title)); } }

        /// <summary>Bare file name only — the folder is fixed by the screen + domain.</summary>
        private string _fileName;
        public string FileName { get => _fileName; set { _fileName = value; OnPropertyChange(this, nameof(FileName)); } }

        private HelpVideoCategory _category;
        public HelpVideoCategory Category { get => _category; set { _category = value; OnPropertyChange(this, nameof(Category)); } }

        private ActivityDomain _domain;
        public ActivityDomain Domain
        {
            get => _domain;
            // Domain is a segment of TargetFolder, so that property is notified too.
            set { _domain = value; OnPropertyChange(this, nameof(Domain)); OnPropertyChange(this, nameof(TargetFolder)); }
        }

        private int _sortOrder;
        public int SortOrder { get => _sortOrder; set { _sortOrder = value; OnPropertyChange(this, nameof(SortOrder)); } }

        private string _keywords;
        public string Keywords { get => _keywords; set { _keywords = value; OnPropertyChange(this, nameof(Keywords)); } }

        /// <summary>
        /// Last value SeedKeywordsFromScreen wrote into Keywords; while Keywords still equals it,
        /// the text counts as automatic and may be replaced on a screen change.
        /// </summary>
        private string _autoKeywords;

        private string _rootPath = DefaultRootPath;
        public string RootPath
        {
            get => _rootPath;
            // RootPath is the first segment of TargetFolder, so that property is notified too.
            set { _rootPath = value; OnPropertyChange(this, nameof(RootPath)); OnPropertyChange(this, nameof(TargetFolder)); }
        }

        #endregion

        /// <summary>
        /// Where a picked file should be copied:
        /// <c>{RootPath}\{Domain}\{ScreenKey}</c>.
        /// </summary>
        public string TargetFolder
        {
            get
            {
                // Without a screen the property returns a localized hint instead of a path, so
                // BrowseAndCopyAsync and OpenTargetFolder check ScreenKey before using it as a
                // folder.
                if (string.IsNullOrWhiteSpace(ScreenKey))
                    return Localization.TranslationSource.Instance["HelpVideoPickScreenToSeeTargetPath"];
                // For example RootPath "D:\HelpVideos", Domain General and ScreenKey "Sales" give
                // "D:\HelpVideos\General\Sales"; the domain segment is the enum member name.
                return Path.Combine(RootPath ?? string.Empty, Domain.ToString(), ScreenKey);
            }
        }

        private string _statusText;
        /// <summary>
        /// Only this class sets the status line; bindings just read it.
        /// </summary>
        public string StatusText { get => _statusText; private set { _statusText = value; OnPropertyChange(this, nameof(StatusText)); } }

        #region Loading

        public async Task LoadAsync()
        {
            // A stored root replaces the default, and the RootPath setter notifies TargetFolder.
            RootPath = _settings.Get<string>(RootPathSettingKey, DefaultRootPath);
            await ReloadAsync();
        }

        private async Task ReloadAsync()
        {
            var erpApp = await _services.InitializeAsync(withFullMessage: false);
            var response = await erpApp.HelpVideo.IndexAsync(new FilterModel());
            // On an invalid response the message is shown and the current list and status stay as
            // they were.
            if (!response.IsValid)
            {
                _services.DisplayMessage(response);
                return;
            }

            // Each row gets its screen title, its expected path under the current RootPath and a
            // missing flag from a disk check made now, so these values go stale if files change
            // until the next reload.
            Videos.Clear();
            foreach (var video in response.Model)
            {
                video.ScreenTitle = HelpScreenCatalog.TitleOf(video.ScreenKey);
                video.ExpectedPath = BuildPath(video);
                video.FileMissing = !File.Exists(video.ExpectedPath);
                Videos.Add(video);
            }

            // Screens are rebuilt only after Videos is filled, because the per-screen counts are
            // taken from it.
            RefreshScreens();

            if (Videos.Count == 0)
            {
                StatusText = Localization.TranslationSource.Instance["HelpVideoNoVideosRegistered"];
                return;
            }

            // With 5 videos of which 2 files are absent, the "some missing" text is formatted with
            // 5 and 2.
            var missing = Videos.Count(v => v.FileMissing);
            StatusText = missing == 0
                ? string.Format(Localization.TranslationSource.Instance["HelpVideoCountAllFilesPresent"], Videos.Count)
                : string.Format(Localization.TranslationSource.Instance["HelpVideoCountSomeFilesMissing"], Videos.Count, missing);
        }

        private void RefreshScreens()
        {
            // Rows with a blank key are skipped, and keys are grouped case-insensitively, so
            // "Sales" and "sales" count as one screen with 2 videos.
            var counts = Videos
                .Where(v => !string.IsNullOrWhiteSpace(v.ScreenKey))
                .GroupBy(v => v.ScreenKey, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(g => g.Key, g => g.Count(), StringComparer.OrdinalIgnoreCase);

            // Keep the selected screen across the rebuild.
            var preserveKey = ScreenKey;

            _allScreens.Clear();
            _allScreens.AddRange(HelpScreenCatalog.Load(counts));
            // The rebuild always clears any search filter and shows the full list.
            FilterScreens(string.Empty);

            // The rebuilt list holds new option instances, so reassigning the key makes
            // SyncSelectedScreen pick the matching new instance for the combo.
            ScreenKey = preserveKey;
        }

        public void FilterScreens(string query)
        {
            // A blank query shows every screen; otherwise ArabicSearch.Matches is tested against
            // the title and key joined by a space.
            var filtered = string.IsNullOrWhiteSpace(query)
                ? _allScreens
                : _allScreens.Where(s => ArabicSearch.Matches(s.Title + " " + s.Key, query)).ToList();

            // The collection is cleared and refilled in place, so bindings keep the same instance.
            Screens.Clear();
            foreach (var screen in filtered) Screens.Add(screen);
        }

        public string BuildPath(GridRow row)
        {
            // A null row yields an empty string, and a null RootPath is treated as empty, which
            // leaves a relative path.
            if (row == null) return string.Empty;
            return Path.Combine(RootPath ?? string.Empty,
                                HelpVideoSettings.BuildRelativePath(row.Domain, row.ScreenKey, row.FileName));
        }

        #endregion

        #region Browse & copy

        private static string FilterLabel(string key)
        {
            // The pipe character separates labels from patterns in an OpenFileDialog filter, so it
            // is removed from translations; an empty translation falls back to the key itself.
            var label = Localization.TranslationSource.Instance[key].Replace("|", " ").Trim();
            return string.IsNullOrEmpty(label) ? key : label;
        }

        /// <summary>
        /// Picks one or more video files and copies them straight into the target
        /// folder, so the user never types a path.
        /// One file fills the form for review; several are registered in one go,
        /// keeping the screen's keywords.
        /// </summary>
        private async Task BrowseAndCopyAsync()
        {
            // TargetFolder has no real path without a screen, so copying is refused.
            if (string.IsNullOrWhiteSpace(ScreenKey))
            {
                _services.DisplayMessage(Localization.TranslationSource.Instance["HelpVideoPickScreenBeforeCopy"]);
                return;
            }

            // Filter pairs alternate label and pattern list: videos first, then all files;
            // Multiselect allows a batch.
            var dialog = new OpenFileDialog
            {
                Title = Localization.TranslationSource.Instance["HelpVideoPickFileDialogTitle"],
                Filter = FilterLabel("VideoFilesFilterLabel")
                       + "|*.mp4;*.mkv;*.avi;*.wmv;*.mov|"
                       + FilterLabel("AllFilesFilterLabel") + "|*.*",
                Multiselect = true
            };
            // ShowDialog returns a nullable bool, so anything but true, including cancel, ends the
            // command.
            if (dialog.ShowDialog() != true) return;

            // Read once so every file in the batch goes to the same folder.
            var target = TargetFolder;
            // CreateDirectory does nothing when the folder exists; if it fails, nothing is copied.
            try { Directory.CreateDirectory(target); }
            catch (Exception ex)
            {
                _services.LogErrorWithoutDisplayMessage("HelpVideo / CreateTargetFolder", null, ex);
                _services.DisplayMessage(string.Format(Localization.TranslationSource.Instance["HelpVideoCreateFolderFailed"], Environment.NewLine, target));
                return;
            }

            var copied = new List<string>();
            // Each file is copied on its own; a failed copy is reported and left out, and the rest
            // go ahead.
            foreach (var source in dialog.FileNames)
            {
                var copiedName = CopyIntoFolder(source, target);
                if (copiedName != null) copied.Add(copiedName);
            }
            // If every copy failed, there is nothing to fill or register.
            if (copied.Count == 0) return;

            // One file only fills the form and is not saved; the user still has to run
            // SaveCommand.
            if (copied.Count == 1)
            {
                FillFormFromFile(copied[0]);
                return;
            }

            await RegisterManyAsync(copied);
        }

        /// <summary>Copies a file into the target folder; returns its file name, or null on failure.</summary>
        private string CopyIntoFolder(string sourcePath, string targetFolder)
        {
            // The destination keeps the source file name, so two sources with the same name in one
            // batch end up as the same file.
            var fileName = Path.GetFileName(sourcePath);
            var destination = Path.Combine(targetFolder, fileName);
            try
            {
                // Already where it belongs — nothing to copy.
                if (string.Equals(Path.GetFullPath(sourcePath), Path.GetFullPath(destination), StringComparison.OrdinalIgnoreCase))
                    return fileName;

                // If a file with that name exists the user is asked; declining still returns the
                // name, so the existing file gets registered.
                if (File.Exists(destination) && !_services.Confirm(string.Format(Localization.TranslationSource.Instance["HelpVideoFileExistsReplacePrompt"], fileName)))
                    return fileName; // keep the copy that is already there

                File.Copy(sourcePath, destination, overwrite: true);
                return fileName;
            }
            catch (Exception ex)
            {
                _services.LogErrorWithoutDisplayMessage("HelpVideo / CopyVideo", null, ex);
                _services.DisplayMessage(string.Format(Localization.TranslationSource.Instance["HelpVideoCopyFailed"], fileName, Environment.NewLine, ex.Message));
                // Null tells BrowseAndCopyAsync to leave this file out of the batch.
                return null;
            }
        }

        private void FillFormFromFile(string fileName)
        {
            FileName = fileName;
            // A title the user already typed is kept; only an empty one is replaced by the
            // suggestion.
            if (string.IsNullOrWhiteSpace(Title)) Title = SuggestTitle(fileName);
            // Seeding only writes when Keywords is empty or still the automatic value.
            SeedKeywordsFromScreen();
            StatusText = string.Format(Localization.TranslationSource.Instance["HelpVideoReadyAtPath"], fileName);
        }

        /// <summary>
        /// Registers every newly copied file against the selected screen.
        /// Title is taken from the file name; Keywords come from the form, or
        /// from the screen's title when empty, and are shared by every file.
        /// </summary>
        private async Task RegisterManyAsync(IReadOnlyList<string> fileNames)
        {
            // If the user cancels, the files stay copied in the folder but are not registered.
            if (!_services.Confirm(string.Format(Localization.TranslationSource.Instance["HelpVideoRegisterManyPrompt"], fileNames.Count, HelpScreenCatalog.TitleOf(ScreenKey)))) return;

            var erpApp = await _services.InitializeAsync(withFullMessage: false);
            // Blank keywords fall back to the screen's catalog title; the same text is used for
            // every file.
            var keywords = string.IsNullOrWhiteSpace(Keywords) ? HelpScreenCatalog.TitleOf(ScreenKey) : Keywords;

            // Sort orders count up from the form value: SortOrder 3 with three files gives 3, 4
            // and 5.
            var order = SortOrder;
            var failed = new List<string>();
            foreach (var fileName in fileNames)
            {
                var input = new InputModel
                {
                    ScreenKey = ScreenKey,
                    Title     = SuggestTitle(fileName),
                    FileName  = fileName,
                    Category  = Category,
                    Domain    = Domain,
                    SortOrder = order++,
                    Keywords  = keywords
                };

                var response = await erpApp.HelpVideo.CreateAsync(input);
                // A failed create is recorded by file name and the loop goes on with the next
                // file.
                if (!response.IsValid) failed.Add(fileName);
            }

            // The form is reset and the list reloaded whether or not some creates failed.
            ResetForm();
            await ReloadAsync();

            // With 4 files of which 1 failed, the partial message gets 3, 4 and the failed names
            // joined by an Arabic comma.
            _services.DisplayMessage(failed.Count == 0
                ? string.Format(Localization.TranslationSource.Instance["HelpVideoRegisteredCount"], fileNames.Count)
                : string.Format(Localization.TranslationSource.Instance["HelpVideoRegisteredPartial"], fileNames.Count - failed.Count, fileNames.Count, string.Join("، ", failed)));
        }

        private void OpenTargetFolder()
        {
            if (string.IsNullOrWhiteSpace(ScreenKey))
            {
                _services.DisplayMessage(Localization.TranslationSource.Instance["HelpVideoPickScreenFirst"]);
                return;
            }

            try
            {
                // The folder is created first so opening it cannot fail for a missing folder;
                // UseShellExecute lets the shell open a folder path.
                Directory.CreateDirectory(TargetFolder);
                Process.Start(new ProcessStartInfo(TargetFolder) { UseShellExecute = true });
            }
            catch (Exception ex)
            {
                _services.LogErrorWithoutDisplayMessage("HelpVideo / OpenTargetFolder", null, ex);
                _services.DisplayMessage(string.Format(Localization.TranslationSource.Instance["HelpVideoOpenFolderFailed"], Environment.NewLine, TargetFolder));
            }
        }

        /// <summary>
        /// Derives a readable default title from a file name — strips the leading
        /// ordinal and the extension ("01 - How to create a receipt.mp4" becomes
        /// "How to create a receipt").
        /// </summary>
        private static string SuggestTitle(string fileName)
        {
            var title = Path.GetFileNameWithoutExtension(fileName);
            // Leading digits followed by "-", "_" or "." (spaces allowed) are removed, so
            // "3_intro.mp4" gives "intro", while "2024 report.mp4" has no separator and stays
            // "2024 report".
            title = Regex.Replace(title, @"^\s*\d+\s*[-_.]\s*", string.Empty);
            return title.Trim();
        }

        #endregion

        #region Commands

        /// <summary>Keeps the screen combo selection in step with the key text.</summary>
        private void SyncSelectedScreen()
        {
            // The search covers only the filtered Screens, so a key whose screen is filtered out
            // clears the combo. The field is set directly so that ScreenKey isn't rewritten.
            var match = Screens.FirstOrDefault(s => string.Equals(s.Key, _screenKey, StringComparison.OrdinalIgnoreCase));
            // Same instance already selected: no change notification is needed.
            if (ReferenceEquals(match, _selectedScreen)) return;
            _selectedScreen = match;
            OnPropertyChange(this, nameof(SelectedScreen));
        }

        private void SeedKeywordsFromScreen()
        {
            // Without a screen there is no title to suggest.
            if (string.IsNullOrWhiteSpace(ScreenKey)) return;
            // Never overwrite keywords the user typed themselves.
            if (!string.IsNullOrWhiteSpace(Keywords) && !string.Equals(Keywords, _autoKeywords, StringComparison.Ordinal)) return;

            var suggestion = HelpScreenCatalog.TitleOf(ScreenKey);
            // A title equal to the raw key is not used as keywords.
            if (string.Equals(suggestion, ScreenKey, StringComparison.Ordinal)) return;

            // The suggestion is remembered so a later screen change can tell it apart from typed
            // text and replace it.
            _autoKeywords = suggestion;
            Keywords = suggestion;
        }

        private async Task SaveAsync()
        {
            var model = new InputModel
            {
                ScreenKey = ScreenKey,
                Title     = Title,
                FileName  = FileName,
                Category  = Category,
                Domain    = Domain,
                SortOrder = SortOrder,
                Keywords  = Keywords
            };

            var erpApp = await _services.InitializeAsync(withFullMessage: false);
            // Edit state is copied to locals before the service call; ResetForm clears the fields
            // later.
            var wasEditing = _editingId != null;
            var originalPath = _editingOriginalPath;

            var response = wasEditing
                ? await erpApp.HelpVideo.EditAsync(_editingId.Value, model)
                : await erpApp.HelpVideo.CreateAsync(model);

            _services.DisplayMessage(response);
            // On failure the form keeps its values so the user can correct and retry.
            if (!response.IsValid) return;

            // Moving the file too keeps it where the edited registration expects it.
            if (wasEditing) RelocateFile(originalPath, model);

            ResetForm();
            await ReloadAsync();
        }

        private void RelocateFile(string originalPath, InputModel model)
        {
            // Nothing to move when there was no original path or its file is already gone.
            if (string.IsNullOrWhiteSpace(originalPath) || !File.Exists(originalPath)) return;

            // The expected location is built from the current RootPath and the saved values.
            var expected = Path.Combine(RootPath ?? string.Empty,
                                        HelpVideoSettings.BuildRelativePath(model.Domain, model.ScreenKey, model.FileName));

            // The comparison is on full paths, case-insensitive; an unchanged location needs no
            // move.
            if (string.Equals(Path.GetFullPath(originalPath), Path.GetFullPath(expected), StringComparison.OrdinalIgnoreCase))
                return;

            if (File.Exists(expected)) return; // never clobber an existing file

            try
            {
                var dir = Path.GetDirectoryName(expected);
                // The new screen or domain folder may not exist yet.
                if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
                File.Move(originalPath, expected);
            }
            catch (Exception ex)
            {
                _services.LogErrorWithoutDisplayMessage("HelpVideo / RelocateVideo", null, ex);
                // A failed move leaves the registration saved; the message shows both paths so the
                // file can be moved by hand.
                _services.DisplayMessage(string.Format(Localization.TranslationSource.Instance["HelpVideoMoveFailed"], Environment.NewLine, originalPath, expected));
            }
        }

        private async Task DeleteAsync()
        {
            // Without a selected row there is nothing to delete.
            if (SelectedVideo == null) return;
            if (!_services.Confirm(string.Format(Localization.TranslationSource.Instance["HelpVideoDeleteConfirm"], SelectedVideo.Title))) return;

            var erpApp = await _services.InitializeAsync(withFullMessage: false);
            // Only the registration is deleted by Id; this method does not touch the video file on
            // disk.
            var response = await erpApp.HelpVideo.DeleteAsync(SelectedVideo.Id);
            _services.DisplayMessage(response);
            if (!response.IsValid) return;

            ResetForm();
            await ReloadAsync();
        }

        private void LoadSelectedIntoForm()
        {
            if (SelectedVideo == null) return;

            // The edit Id and the file's current path are captured before the form fields change.
            _editingId = SelectedVideo.Id;
            _editingOriginalPath = BuildPath(SelectedVideo);
            // Setting ScreenKey may seed keywords, but Keywords is overwritten with the stored
            // value and _autoKeywords cleared, so the loaded keywords count as user-typed and
            // survive later screen changes.
            ScreenKey = SelectedVideo.ScreenKey;
            Title     = SelectedVideo.Title;
            FileName  = SelectedVideo.FileName;
            Category  = SelectedVideo.Category;
            Domain    = SelectedVideo.Domain;
            SortOrder = SelectedVideo.SortOrder;
            Keywords  = SelectedVideo.Keywords;
            _autoKeywords = null;
        }

        private void ResetForm()
        {
            _editingId = null;
            _editingOriginalPath = null;
            _autoKeywords = null;
            // Clearing the key clears the combo; seeding is skipped for an empty key.
            ScreenKey = string.Empty;
            Title     = string.Empty;
            FileName  = string.Empty;
            // Defaults for a new entry: GettingStarted category, General domain and sort order 0.
            Category  = HelpVideoCategory.GettingStarted;
            Domain    = ActivityDomain.General;
            SortOrder = 0;
            Keywords  = string.Empty;
            // SelectedScreen is synced via ScreenKey above — clearing ScreenKey
            // clears the combo.
        }

        private async Task SaveSettingsAsync()
        {
            // The root is saved first, then the reload works out expected paths and missing flags
            // against it.
            await _settings.SetAsync(RootPathSettingKey, RootPath);
            _services.DisplayMessage(Localization.TranslationSource.Instance["SettingsSavedMessage"]);
            await ReloadAsync();
        }

        #endregion
    }
}

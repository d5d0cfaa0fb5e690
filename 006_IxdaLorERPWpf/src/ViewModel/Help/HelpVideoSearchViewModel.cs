/*
 * Backs a help-video search screen. It fetches the full video list, keeps only the rows whose
 * combined text matches the current search text, and shows them with a localized status line. Each
 * change to SearchText starts a new fetch-and-filter pass without awaiting it, so a version
 * counter lets only the latest pass write its results. EnsureLoadedAsync runs the first pass once.
 * PlayCommand resolves a row to a file under a configured root folder and plays it if that file
 * exists.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core.Constants;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Extensions;
using IxdaLor.ERP.Core.Models.HelpVideos;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.Help;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Help;

public class HelpVideoSearchViewModel : NotifyPropertyChanged
{
    private readonly ERPServices _services = new();
    private string _searchText = string.Empty;
    private string _statusText;
    private bool _isLoaded;
    /// <summary>
    /// Every search pass increments this; a pass whose captured number no longer equals it has been
    /// overtaken and must not touch Results or StatusText.
    /// </summary>
    private int _searchVersion;

    public HelpVideoSearchViewModel()
    {
        PlayCommand = new RelayCommand<GridRow>(Play);
    }

    public ObservableCollection<GridRow> Results { get; } = new();
    public RelayCommand<GridRow> PlayCommand { get; }

    public string SearchText
    {
        get => _searchText;
        set
        {
            _searchText = value;
            OnPropertyChange();
            // The setter cannot await, so the pass runs unawaited; exceptions are caught inside
            // SearchAsync.
            _ = SearchAsync();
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

    public async Task EnsureLoadedAsync()
    {
        if (_isLoaded)
        {
            return;
        }

        // Set before awaiting, so a second call made while the first pass is still running returns
        // at once instead of starting another pass.
        _isLoaded = true;
        await SearchAsync();
    }

    private async Task SearchAsync()
    {
        var version = ++_searchVersion;

        try
        {
            var app = await _services.InitializeAsync(false);
            var response = await app.HelpVideo.IndexAsync(new FilterModel());
            // For example, typing two characters quickly starts passes 1 and 2. When pass 1
            // finishes, the counter already reads 2, so its response is dropped.
            if (version != _searchVersion)
            {
                return;
            }

            Results.Clear();
            if (!response.IsValid || response.Model == null)
            {
                StatusText = TranslationSource.Instance["HelpVideoFetchFailed"];
                return;
            }

            foreach (var row in response.Model)
            {
                // ScreenTitle is filled in before matching, so the screen's display title can be
                // searched as well.
                row.ScreenTitle = HelpScreenCatalog.TitleOf(row.ScreenKey);
                if (!ArabicSearch.Matches(BuildSearchIndex(row), _searchText))
                {
                    continue;
                }

                Results.Add(row);
            }

            StatusText = Results.Count == 0
                ? TranslationSource.Instance["HelpVideoNoSearchResults"]
                : string.Format(TranslationSource.Instance["HelpVideoResultCount"], Results.Count);
        }
        catch (Exception ex)
        {
            _services.LogErrorWithoutDisplayMessage("HelpVideoSearch / " + nameof(SearchAsync), null, ex);
            if (version == _searchVersion)
            {
                StatusText = TranslationSource.Instance["HelpVideoFetchFailed"];
            }
        }
    }

    private static string BuildSearchIndex(GridRow row)
        => string.Join(" ", row.Title, row.Keywords, row.ScreenTitle, row.ScreenKey, row.FileName);

    private void Play(GridRow row)
    {
        if (row == null)
        {
            return;
        }

        // A null setting becomes an empty root, so the combined path is just the relative path.
        string root = ServiceProviderHelper.ServiceProvider
            .GetRequiredService<ISettingsService>()
            .Get<string>("HelpVideo.RootPath", "D:\\HelpVideos") ?? string.Empty;
        string path = Path.Combine(root, HelpVideoSettings.BuildRelativePath(row.Domain, row.ScreenKey, row.FileName));
        if (!File.Exists(path))
        {
            _services.DisplayMessage(string.Format(TranslationSource.Instance["HelpVideoFileMissingAtPath"], Environment.NewLine, path));
            return;
        }

        HelpVideoProvider.Play(path);
    }
}

/*
 * Keeps the list of sales tabs for the touch screen: an observable collection of ITabItem, capped
 * at six, with one selected tab whose Content is exposed as CurrentContent. Adding, closing and
 * selecting each move the selection and set IsActive only on the selected tab, and tab titles are
 * rebuilt from SalesTabTitleFormat using each tab's 1-based position. Failures and limits are
 * shown as localized message boxes instead of being thrown, and the window reacts to the
 * PropertyChanged notifications raised here. A button-to-tab map is filled by the window and can
 * be queried in both directions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice.FirstTouchSalesInvoice
{
    public class FirstTouchViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The position of a tab in this collection is the index that the commands and
        /// CloseTabAsync/SelectTabAsync take.
        /// </summary>
        private readonly ObservableCollection<ITabItem> _tabs = new();
        private ITabItem _selectedTab;
        /// <summary>
        /// Filled only by the window through AddButtonMapping, and entries leave only through
        /// RemoveButtonMapping.
        /// </summary>
        private readonly Dictionary<Button, ITabItem> _buttonToTabMap = new();
        /// <summary>
        /// Starts at 1 and is set to the tab count after every add and close, so it tracks the
        /// count rather than the selected position. After closing one of three tabs, it is 2.
        /// </summary>
        private int _currentTabIndex = 1;

        // Constants for configuration
        private const int MAX_TABS = 6; // Maximum number of tabs
        private const int BUTTON_HEIGHT = 40;
        private const int BUTTON_WIDTH = 90;

        /// <summary>
        /// Exposes the collection itself. Adding or removing raises CollectionChanged, but
        /// PropertyChanged for Tabs is raised only by CloseTabAsync.
        /// </summary>
        public ObservableCollection<ITabItem> Tabs => _tabs;

        public ITabItem SelectedTab
        {
            get => _selectedTab;
            set
            {
                // Notifies only on a real change. CurrentContent is derived from the selection, so
                // it is raised alongside SelectedTab.
                if (_selectedTab != value)
                {
                    _selectedTab = value;
                    OnPropertyChanged(nameof(SelectedTab));
                    OnPropertyChanged(nameof(CurrentContent));
                }
            }
        }

        /// <summary>
        /// Null when no tab is selected.
        /// </summary>
        public UserControl CurrentContent => SelectedTab?.Content;

        public int CurrentTabIndex => _currentTabIndex;

        public ICommand AddTabCommand { get; }
        public ICommand CloseTabCommand { get; }
        public ICommand SelectTabCommand { get; }

        /// <summary>
        /// Each command wraps one of the async methods below, and those methods catch and report
        /// their own errors. Close and Select take the int position that the window passes as
        /// CommandParameter.
        /// </summary>
        public FirstTouchViewModel()
        {
            AddTabCommand = new RelayCommand(async () => await AddNewTabAsync());
            CloseTabCommand = new RelayCommand<int>(async (index) => await CloseTabAsync(index));
            SelectTabCommand = new RelayCommand<int>(async (index) => await SelectTabAsync(index));
        }

        /// <summary>
        /// When initialContent is null, no tab is created and the list stays empty.
        /// </summary>
        public async Task InitializeAsync(FirstTabView initialContent = null)
        {
            try
            {
                // Only create initial tab if specific content is provided
                if (initialContent != null)
                {
                    await AddNewTabAsync(initialContent);
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(TranslationSource.Instance["SystemInitializationErrorFormat"], ex.Message));
            }
        }

        /// <summary>
        /// Steps run in this order: renumber, check the cap, prepare the content, deactivate the
        /// old selection, add the tab, select it. The cap check comes before any view is created.
        /// The title uses Count + 1, so with two tabs the new tab is formatted with 3. Renumbering
        /// first keeps existing titles at 1..n so that number follows on.
        /// </summary>
        public async Task AddNewTabAsync(FirstTabView content = null)
        {
            try
            {
                await CleanupInactiveTabsAsync(); // Renumber the tabs before adding a new one

                if (_tabs.Count >= MAX_TABS)
                {
                    ShowWarningMessage(string.Format(TranslationSource.Instance["MaxTabsReachedFormat"], MAX_TABS, _tabs.Count));
                    return;
                }

                content = content ?? new FirstTabView(null);

                // Ensure content is prepared to avoid ViewModel loading issues
                if (content != null)
                {
                    // The view is fully loaded before the tab is added, so the tab never shows
                    // content that is still loading.
                    await content.LoadAsync(); // Wait for complete page loading
                }

                var newTab = new TabItem(string.Format(TranslationSource.Instance["SalesTabTitleFormat"], _tabs.Count + 1), content);

                // Deactivate the current tab
                if (SelectedTab != null)
                {
                    SelectedTab.IsActive = false;
                }

                _tabs.Add(newTab);
                _currentTabIndex = _tabs.Count;

                // The setter raises SelectedTab and CurrentContent, and the window restyles its
                // buttons in response before IsActive is set on the next line.
                SelectedTab = newTab;
                newTab.IsActive = true;
                OnPropertyChanged(nameof(CurrentContent));

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(TranslationSource.Instance["AddTabErrorFormat"], ex.Message));
            }
        }

        /// <summary>
        /// Refuses to close when one tab or none is left. Example with tabs A, B, C: closing index
        /// 2 disposes C, renumbers A and B as 1 and 2, clamps the index from 2 to 1 and selects B.
        /// Closing index 0 instead leaves B and C and selects B at index 0.
        /// </summary>
        public async Task CloseTabAsync(int tabIndex)
        {
            try
            {
                if (_tabs.Count <= 1)
                {
                    ShowWarningMessage(TranslationSource.Instance["CannotCloseLastTabMessage"]);
                    return;
                }

                if (tabIndex >= 0 && tabIndex < _tabs.Count)
                {
                    // Dispose of the content before removing the tab.
                    var tabContent = _tabs[tabIndex].Content as IDisposable;
                    tabContent?.Dispose();

                    _tabs.RemoveAt(tabIndex);

                    // Renumber the remaining tabs
                    RenumberTabs();

                    // Update the current index
                    _currentTabIndex = _tabs.Count;

                    // Select an appropriate tab
                    if (tabIndex >= _tabs.Count)
                    {
                        tabIndex = _tabs.Count - 1;
                    }

                    if (_tabs.Count > 0)
                    {
                        if (SelectedTab != null)
                        {
                            SelectedTab.IsActive = false;
                        }

                        // The clamped index always points at a remaining tab, because the guard
                        // above left at least one.
                        SelectedTab = _tabs[tabIndex];
                        // The old SelectedTab's IsActive is cleared above, so only the selected
                        // tab stays active.
                        SelectedTab.IsActive = true;
                    }
                    else
                    {
                        SelectedTab = null;
                    }

                    // Notify updates
                    OnPropertyChanged(nameof(Tabs));
                    // The Tabs notification just before this line makes the window rebuild its
                    // buttons with fresh indices. SelectedTab and CurrentContent are raised again
                    // here, even though the setter already raised them when the selection changed.
                    OnPropertyChanged(nameof(SelectedTab));
                    OnPropertyChanged(nameof(CurrentContent));

                    await Task.CompletedTask;
                }
                else
                {
                    ShowErrorMessage(TranslationSource.Instance["InvalidTabIndexMessage"]);
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(TranslationSource.Instance["CloseTabErrorFormat"], ex.Message));
            }
        }

        /// <summary>
        /// An out-of-range index shows an error and leaves the selection unchanged. Re-selecting
        /// the current tab is a no-op in the setter, but CurrentContent is still raised below.
        /// </summary>
        public async Task SelectTabAsync(int tabIndex)
        {
            try
            {
                if (tabIndex >= 0 && tabIndex < _tabs.Count)
                {
                    // Deactivate current tab
                    if (SelectedTab != null)
                    {
                        SelectedTab.IsActive = false;
                    }

                    SelectedTab = _tabs[tabIndex];
                    SelectedTab.IsActive = true;

                    OnPropertyChanged(nameof(CurrentContent));
                    await Task.CompletedTask;
                }
                else
                {
                    ShowErrorMessage(TranslationSource.Instance["InvalidTabIndexMessage"]);
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(TranslationSource.Instance["SelectTabErrorFormat"], ex.Message));
            }
        }

        // New method to get the Button associated with a tab
        public Button GetButtonForTab(ITabItem tab)
        {
            // Does a linear scan and returns null when no entry holds the tab, since the default
            // pair has a null key. If several buttons map to the tab, the first one met in
            // enumeration wins.
            return _buttonToTabMap.FirstOrDefault(kvp => kvp.Value == tab).Key;
        }

        // New method to get the tab associated with a Button
        public ITabItem GetTabForButton(Button button)
        {
            return _buttonToTabMap.TryGetValue(button, out var tab) ? tab : null;
        }

        // Method to register a new button-tab mapping
        public void AddButtonMapping(Button button, ITabItem tab)
        {
            // The indexer adds a new entry or overwrites the tab for a button that is already
            // registered.
            _buttonToTabMap[button] = tab;
        }

        // Method to remove a mapping when a tab is removed
        public void RemoveButtonMapping(Button button)
        {
            _buttonToTabMap.Remove(button);
        }

        // New method to count visible tabs
        public int GetVisibleTabsCount()
        {
            // Counts the tabs whose IsActive is set. Because selection keeps only the selected tab
            // active, this is normally 0 or 1.
            return _tabs.Count(tab => tab.IsActive);
        }

        // Renumbers the tabs before a new one is added
        public async Task CleanupInactiveTabsAsync()
        {
            try
            {
                // Renumber tabs without waiting for window layout updates
                RenumberTabs();

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(TranslationSource.Instance["CleanupTabsErrorFormat"], ex.Message));
            }
        }

        // Method to renumber tabs after removals
        private void RenumberTabs()
        {
            // After the first of three tabs is removed, the two that remain get titles formatted
            // with 1 and 2.
            for (int i = 0; i < _tabs.Count; i++)
            {
                _tabs[i].Title = string.Format(TranslationSource.Instance["SalesTabTitleFormat"], i + 1);
            }
        }

        // New helper methods for more precise error handling
        private void ShowErrorMessage(string message)
        {
            // MessageBox.Show blocks until the user dismisses it, so the calling method pauses
            // there.
            MessageBox.Show(message, TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
        }

        private void ShowWarningMessage(string message)
        {
            MessageBox.Show(message, TranslationSource.Instance["WarningTitle"], MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Every caller here passes nameof explicitly, so CallerMemberName only supplies the name
        /// when the argument is omitted.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

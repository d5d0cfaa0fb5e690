/*
 * Holds the tab list and the selection for the touch sales window and publishes changes through
 * property-change notifications that the window listens to. Tabs are added up to six and closed
 * down to one, and three commands take tab positions as parameters to add, close or select tabs.
 * Each add, close or select clears the previously selected tab's IsActive flag and sets the new
 * one's. Titles are numbered by position and rewritten on every add and close, so the numbering
 * has no gaps. Each operation catches its own errors and shows them as localized message boxes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice.SecondTouchSalesInvoice
{
   public class SecoundTouchViewModel : INotifyPropertyChanged
    {

        /// <summary>
        /// Upper bound checked by AddNewTabAsync before each add.
        /// </summary>
        private const int MAX_TABS = 6;
        private const int BUTTON_HEIGHT = 40;
        private const int BUTTON_WIDTH = 90;
        private ITabItem _selectedTab;
        private readonly ObservableCollection<ITabItem> _tabs = new();
        /// <summary>
        /// Button-to-tab lookup filled by the window through AddButtonMapping and read by
        /// GetButtonForTab and GetTabForButton.
        /// </summary>
        private readonly Dictionary<System.Windows.Controls.Button, ITabItem> _buttonToTabMap = new();


        public ObservableCollection<ITabItem> Tabs => _tabs;

        public ITabItem SelectedTab
        {
            get => _selectedTab;
            set
            {
                // Notifications fire only on a real change, so assigning the already selected tab
                // raises nothing.
                if (_selectedTab != value)
                {
                    _selectedTab = value;
                    OnPropertyChanged(nameof(SelectedTab));
                    OnPropertyChanged(nameof(CurrentContent));
                }
            }
        }

        /// <summary>
        /// Null whenever no tab is selected.
        /// </summary>
        public System.Windows.Controls.UserControl CurrentContent => SelectedTab?.Content;

        public int CurrentTabIndex => _currentTabIndex;
        /// <summary>
        /// Starts at 1 and is set to the tab count after each add or close, e.g. 3 after the third
        /// tab is added.
        /// </summary>
        private int _currentTabIndex = 1;

        public ICommand AddTabCommand { get; }
        public ICommand CloseTabCommand { get; }
        public ICommand SelectTabCommand { get; }

        public SecoundTouchViewModel()
        {
            // AddTabCommand passes no content, so AddNewTabAsync creates a new SecondTabView.
            AddTabCommand = new RelayCommand(async () => await AddNewTabAsync());
            CloseTabCommand = new RelayCommand<int>(async (index) => await CloseTabAsync(index));
            SelectTabCommand = new RelayCommand<int>(async (index) => await SelectTabAsync(index));
        }

        public async Task InitializeAsync(SecondTabView initialContent = null)
        {
            try
            {
                // With null content the list stays empty.
                if (initialContent != null)
                {
                    await AddNewTabAsync(initialContent);
                }
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(Localization.TranslationSource.Instance["SystemInitializationError"], ex.Message));
            }
        }

        public async Task AddNewTabAsync(SecondTabView content = null)
        {
            try
            {
                // Renumbering first keeps existing titles in sequence, so the new title's Count +
                // 1 continues it.
                await CleanupInactiveTabsAsync();

                if (_tabs.Count >= MAX_TABS)
                {
                    ShowWarningMessage(string.Format(Localization.TranslationSource.Instance["TabLimitReached"], MAX_TABS, _tabs.Count));
                    return;
                }

                content = content ?? new SecondTabView(null);
                // With two tabs open, the new tab is titled with number 3.
                var newTab = new TabItem(string.Format(Localization.TranslationSource.Instance["SalesTabTitleNumbered"], _tabs.Count + 1), content);

                if (SelectedTab != null)
                {
                    SelectedTab.IsActive = false;
                }

                _tabs.Add(newTab);
                _currentTabIndex = _tabs.Count;
                // SelectedTab is assigned before IsActive is set, so listeners of the SelectedTab
                // notification still see the new tab as inactive.
                SelectedTab = newTab;
                newTab.IsActive = true;

                OnPropertyChanged(nameof(CurrentContent));

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(Localization.TranslationSource.Instance["TabAddError"], ex.Message));
            }
        }


        /// <summary>
        /// Disposes the tab's content when it implements IDisposable, removes the tab, renumbers,
        /// and selects the tab that moved into the closed position, or the new last tab. Example:
        /// with 4 tabs, closing position 3 selects position 2, and closing position 1 selects the
        /// tab formerly at position 2.
        /// </summary>
        public async Task CloseTabAsync(int tabIndex)
        {
            try
            {
                // This check comes before index validation, so with a single tab any index gets
                // the last-tab warning.
                if (_tabs.Count <= 1)
                {
                    ShowWarningMessage(Localization.TranslationSource.Instance["LastTabCannotClose"]);
                    return;
                }

                if (tabIndex < 0 || tabIndex >= _tabs.Count)
                {
                    ShowErrorMessage(Localization.TranslationSource.Instance["TabIndexInvalid"]);
                    return;
                }

                if (_tabs[tabIndex].Content is IDisposable disposable)
                {
                    disposable.Dispose();
                }

                _tabs.RemoveAt(tabIndex);
                
                RenumberTabs();
                _currentTabIndex = _tabs.Count;
                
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

                    SelectedTab = _tabs[tabIndex];
                    // The old selected tab's flag is cleared above, so only the selected tab stays
                    // active.
                    SelectedTab.IsActive = true;
                }
                else
                {
                    SelectedTab = null;
                }

                // The Tabs notification makes the window rebuild its buttons, so their position
                // parameters match the shortened list.
                OnPropertyChanged(nameof(Tabs));
                OnPropertyChanged(nameof(SelectedTab));
                OnPropertyChanged(nameof(CurrentContent));

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(Localization.TranslationSource.Instance["TabCloseError"], ex.Message));
            }
        }

        public async Task SelectTabAsync(int tabIndex)
        {
            try
            {
                // Out-of-range positions, for example from a stale button, show an error and leave
                // the selection unchanged.
                if (tabIndex < 0 || tabIndex >= _tabs.Count)
                {
                    ShowErrorMessage(Localization.TranslationSource.Instance["TabIndexInvalid"]);
                    return;
                }

                if (SelectedTab != null)
                {
                    SelectedTab.IsActive = false;
                }

                SelectedTab = _tabs[tabIndex];
                SelectedTab.IsActive = true;

                OnPropertyChanged(nameof(CurrentContent));

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(Localization.TranslationSource.Instance["TabSelectError"], ex.Message));
            }
        }



        public System.Windows.Controls.Button GetButtonForTab(ITabItem tab)
        {
            // For an unknown tab FirstOrDefault yields a default pair whose Key is null; if
            // several buttons map to the same tab, the first in enumeration order wins.
            return _buttonToTabMap.FirstOrDefault(kvp => kvp.Value == tab).Key;
        }

        public ITabItem GetTabForButton(System.Windows.Controls.Button button)
        {
            // Returns null for a button that was never registered.
            return _buttonToTabMap.TryGetValue(button, out var tab) ? tab : null;
        }

        public void AddButtonMapping(System.Windows.Controls.Button button, ITabItem tab)
        {
            _buttonToTabMap[button] = tab;
        }

        public void RemoveButtonMapping(System.Windows.Controls.Button button)
        {
            _buttonToTabMap.Remove(button);
        }

        public int GetVisibleTabsCount()
        {
            // Counts the tabs whose IsActive flag is set, not the total number of tabs.
            return _tabs.Count(tab => tab.IsActive);
        }

        /// <summary>
        /// Only renumbers the titles; no tab is removed.
        /// </summary>
        public async Task CleanupInactiveTabsAsync()
        {
            try
            {
                RenumberTabs();
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                ShowErrorMessage(string.Format(Localization.TranslationSource.Instance["TabCleanupError"], ex.Message));
            }
        }

        private void RenumberTabs()
        {
            for (int i = 0; i < _tabs.Count; i++)
            {
                // Titles follow position: after the first of three tabs is closed, the other two
                // become numbers 1 and 2.
                _tabs[i].Title = string.Format(Localization.TranslationSource.Instance["SalesTabTitleNumbered"], i + 1);
            }
        }

        private void ShowErrorMessage(string message)
        {
            MessageBox.Show(message, 
                Localization.TranslationSource.Instance["ErrorDialogTitle"], 
                MessageBoxButton.OK, 
                MessageBoxImage.Error);
        }

        private void ShowWarningMessage(string message)
        {
            MessageBox.Show(message, 
                Localization.TranslationSource.Instance["WarningDialogTitle"], 
                MessageBoxButton.OK, 
                MessageBoxImage.Warning);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

}

/*
 * Hosts the touch sales screen: a strip of tab buttons in the Multi panel, with the selected tab's
 * view shown in SalesContent, all driven by a FirstTouchViewModel the window creates itself. The
 * constructor sets the view model as DataContext, subscribes to its PropertyChanged and starts
 * initialization; initialization adds the first tab and then builds one button grid per tab. After
 * that, view-model notifications keep the UI in step: a SelectedTab change restyles the buttons, a
 * Tabs change rebuilds the strip, and a CurrentContent change swaps the displayed view. Each
 * method catches its own exceptions and shows them in a localized message box, except the cyclic
 * navigation methods, which ignore them.
 */
using Microsoft.Extensions.DependencyInjection;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System.Threading.Tasks;
using System.Linq;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice.FirstTouchSalesInvoice
{
    public partial class FirstTouch : Window
    {
        /// <summary>
        /// Owns the tab list, the selection and the commands the buttons bind to; it is assigned
        /// once in the constructor.
        /// </summary>
        public FirstTouchViewModel _viewModel;
        /// <summary>
        /// Links each tab button (not its close button) to its tab so the buttons can be restyled
        /// from IsActive; it is emptied and refilled on every rebuild.
        /// </summary>
        private readonly Dictionary<Button, ITabItem> _buttonToTabMap = new();

        public FirstTouch(FirstTabView content)
        {
            InitializeComponent();
            // Each window gets its own view model, so tab lists are not shared between windows.
            _viewModel = new FirstTouchViewModel();
            DataContext = _viewModel;

            // Monitor changes in the ViewModel to update the UI
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;

            // Initialize asynchronously with error handling
            _ = InitializeAsync(content);
        }

        /// <summary>
        /// The order matters: the view model must add the initial tab before the buttons are built
        /// from Tabs. AddNewTabAsync raises no Tabs notification, so the rebuild has to be called
        /// here explicitly.
        /// </summary>
        private async Task InitializeAsync(FirstTabView content)
        {
            try
            {
                await _viewModel.InitializeAsync(content);
                await CreateTabButtonsAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchInitErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Rebuilds the whole strip so that button i always carries index i as its command
        /// parameter. After a close, the old buttons still hold their old indices: closing index 0
        /// of three tabs leaves buttons holding 1 and 2, and this rebuild renumbers them to 0 and
        /// 1.
        /// </summary>
        private async Task CreateTabButtonsAsync()
        {
            try
            {
                // The panel and the window's map are cleared together, so styling only touches
                // buttons that are currently shown.
                Multi.Children.Clear();
                _buttonToTabMap.Clear();

                for (int i = 0; i < _viewModel.Tabs.Count; i++)
                {
                    var tab = _viewModel.Tabs[i];
                    // Awaited one at a time so the grids are appended in tab order. A failure for
                    // one tab is reported inside CreateTabButtonAsync and the loop goes on with
                    // the next tab.
                    await CreateTabButtonAsync(tab, i);
                }

                // Styles are applied only after every button exists and is in the map.
                UpdateTabButtonStyles();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchCreateTabButtonsErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a 60×60 "+" button bound to AddTabCommand and appends it to the end of Multi.
        /// FindResource throws when "AddButtonStyle" is not found, and that case ends in the catch
        /// below with no button added.
        /// </summary>
        private async Task CreateAddButtonAsync()
        {
            try
            {
                var addButton = new Button
                {
                    Height = 60,
                    Width = 60,
                    Margin = new Thickness(5),
                    Content = new TextBlock
                    {
                        Text = "+",
                        TextWrapping = TextWrapping.Wrap,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        VerticalAlignment = VerticalAlignment.Center
                    },
                    Style = (Style)FindResource("AddButtonStyle"),
                    Command = _viewModel.AddTabCommand,
                    ToolTip = TranslationSource.Instance["AddNewTabTooltip"]
                };

                Multi.Children.Add(addButton);
                await Task.CompletedTask; // Placeholder for potential async operations
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchCreateAddButtonErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one 100×80 cell holding the tab button and a 30×30 close button. Both carry the
        /// same index as CommandParameter, which reaches the view model's RelayCommand&lt;int&gt;
        /// commands as the tab position. The tooltip shows index + 1, so the tab at index 0 reads
        /// as number 1.
        /// </summary>
        private async Task CreateTabButtonAsync(ITabItem tab, int index)
        {
            try
            {
                // Create a grid to contain the button
                var grid = new Grid
                {
                    Width = 100,
                    Height = 80,
                    Margin = new Thickness(0)
                };

                // Configure the grid
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                // A single star-sized row and column make both buttons share one cell, so the
                // close button overlays the tab button's top-right corner.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                // Create the tab button
                var tabButton = new Button
                {
                    Name = $"btn{index}",
                    Content = new TextBlock
                    {
                        Text = tab.Title,
                        TextWrapping = TextWrapping.Wrap,
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        FontSize = 14,
                        FontWeight = FontWeights.Bold
                    },
                    Command = _viewModel.SelectTabCommand,
                    CommandParameter = index,
                    ToolTip = string.Format(TranslationSource.Instance["TabNumberTooltipFormat"], index + 1),
                    Margin = new Thickness(5)
                };

                // Create the close button (visible on all tabs)
                var closeButton = new Button
                {
                    Content = "×",
                    Width = 30,
                    Height = 30,
                    Style = (Style)FindResource("CloseButtonStyle"),
                    Command = _viewModel.CloseTabCommand,
                    CommandParameter = index,
                    ToolTip = TranslationSource.Instance["CloseTabTooltip"],
                    HorizontalAlignment = HorizontalAlignment.Right,
                    VerticalAlignment = VerticalAlignment.Top,
                    Margin = new Thickness(5)
                };

                // Add buttons to the grid
                Grid.SetRow(tabButton, 0);
                // Both buttons get row 0 and column 0 on purpose; the alignment of the close
                // button, not a separate cell, is what places it in the corner.
                Grid.SetColumn(tabButton, 0);
                Grid.SetRow(closeButton, 0);
                Grid.SetColumn(closeButton, 0);

                // The tab button is added first and the close button second. With equal z-index,
                // the later child draws on top and receives touches in its area.
                grid.Children.Add(tabButton);
                grid.Children.Add(closeButton);

                // Grids are appended in call order, so the panel order matches the order of Tabs.
                Multi.Children.Add(grid);

                // Store the mapping in the ViewModel
                _buttonToTabMap[tabButton] = tab;
                // The same pair is registered in the view model so that its GetTabForButton and
                // GetButtonForTab can resolve it.
                _viewModel.AddButtonMapping(tabButton, tab);

                await Task.CompletedTask; // Placeholder for potential async operations
            }
            catch (Exception ex)
            {
                // The message includes the tab index, because the loop keeps going and the strip
                // may then lack only this tab.
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchCreateTabIndexErrorFormat"], index, ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Works in two passes. The first paints every button from its tab's current IsActive. The
        /// second makes IsActive match SelectedTab: the selected tab is set active, any other
        /// active tab is cleared, and only the changed buttons are restyled. For example, if the
        /// selected tab has IsActive false, pass two sets it true and repaints that button as
        /// active.
        /// </summary>
        private void UpdateTabButtonStyles()
        {
            try
            {
                // Update the styles of the tab buttons
                foreach (var kvp in _buttonToTabMap)
                {
                    var button = kvp.Key;
                    var tab = kvp.Value;
                    ApplyTabButtonStyle(button, tab.IsActive);
                }

                // Also ensure that the selected tab is marked as active
                foreach (var kvp in _buttonToTabMap)
                {
                    var button = kvp.Key;
                    var tab = kvp.Value;

                    // Tabs are compared by reference against the view model's selection.
                    if (tab == _viewModel.SelectedTab && !tab.IsActive)
                    {
                        tab.IsActive = true;
                        ApplyTabButtonStyle(button, true);
                    }
                    else if (tab != _viewModel.SelectedTab && tab.IsActive)
                    {
                        tab.IsActive = false;
                        ApplyTabButtonStyle(button, false);
                    }
                }

                // Update the displayed content
                if (SalesContent != null && _viewModel.SelectedTab != null)
                {
                    // The content is replaced only when a tab is selected; with no selection,
                    // SalesContent keeps whatever it showed before.
                    SalesContent.Content = _viewModel.CurrentContent;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchUpdateButtonStylesErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// FindResource searches up the element and application resource tree. A missing key
        /// throws, is reported here, and leaves the button's previous style in place.
        /// </summary>
        private void ApplyTabButtonStyle(Button button, bool isActive)
        {
            try
            {
                if (isActive)
                {
                    button.Style = (Style)FindResource("ActiveTabButtonStyle");
                }
                else
                {
                    button.Style = (Style)FindResource("InactiveTabButtonStyle");
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchApplyButtonStyleErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Routes view-model notifications by property name, and any other name is ignored. The
        /// SelectedTab setter raises both SelectedTab and CurrentContent, so a selection change
        /// sets the content synchronously in UpdateTabButtonStyles and then once more through the
        /// dispatcher.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case nameof(FirstTouchViewModel.SelectedTab):
                        UpdateTabButtonStyles();
                        break;

                    case nameof(FirstTouchViewModel.Tabs):
                        // CloseTabAsync raises this notification, and it is what rebuilds the
                        // strip after a close through CloseTabCommand.
                        _ = CreateTabButtonsAsync();
                        break;

                    case nameof(FirstTouchViewModel.CurrentContent):
                        // Important: Update SalesContent content on UI thread
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
                            // BeginInvoke queues the update, so it runs after the current handler
                            // returns and reads CurrentContent as it is at that later moment.
                            if (SalesContent != null)
                            {
                                SalesContent.Content = _viewModel.CurrentContent;
                            }
                        }));
                        break;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchRefreshUiErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Public methods that can be called from other parts of the code
        public async void RequestNewTab()
        {
            try
            {
                // If the view model already holds its maximum number of tabs, it shows a warning
                // and returns without adding this view, and the rebuild below leaves the strip as
                // it was. Being async void, this method cannot be awaited by callers, so it
                // reports every error itself.
                var newContent = new FirstTabView(null);
                await _viewModel.AddNewTabAsync(newContent);
                await CreateTabButtonsAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchCreateNewTabErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        // Cyclic navigation methods with async support
        public async void NavigateToPreviousTab()
        {
            try
            {
                // IndexOf matches by reference on a snapshot of Tabs. It gives -1 when nothing is
                // selected, and in that case nothing happens.
                var currentIndex = _viewModel.Tabs.ToList().IndexOf(_viewModel.SelectedTab);
                if (currentIndex >= 0)
                {
                    // Moves to the next lower index and wraps from 0 to the last tab. With 3 tabs:
                    // 2→1, 1→0, 0→2.
                    var previousIndex = currentIndex > 0 ? currentIndex - 1 : _viewModel.Tabs.Count - 1; // Wrap to the last one before the first one
                    // SelectTabAsync changes SelectedTab, which restyles the buttons through
                    // ViewModel_PropertyChanged before the content is set below.
                    await _viewModel.SelectTabAsync(previousIndex);

                    // Update the displayed content
                    if (SalesContent != null)
                    {
                        // The content is set directly as well, because the dispatcher-queued
                        // update from CurrentContent runs only later.
                        SalesContent.Content = _viewModel.CurrentContent;
                    }
                }
            }
            catch (Exception)
            {
                // Ignore navigation errors
            }
        }

        public async void NavigateToNextTab()
        {
            try
            {
                var currentIndex = _viewModel.Tabs.ToList().IndexOf(_viewModel.SelectedTab);
                if (currentIndex >= 0)
                {
                    // Moves to the next higher index and wraps to 0 after the last tab. With 3
                    // tabs: 0→1, 1→2, 2→0.
                    var nextIndex = currentIndex < _viewModel.Tabs.Count - 1 ? currentIndex + 1 : 0; // Wrap to the first one after the last one
                    // When the index is unchanged (a single tab), the setter raises no SelectedTab
                    // change, but SelectTabAsync still raises CurrentContent.
                    await _viewModel.SelectTabAsync(nextIndex);

                    // Update the displayed content
                    if (SalesContent != null)
                    {
                        SalesContent.Content = _viewModel.CurrentContent;
                    }
                }
            }
            catch (Exception)
            {
                // Ignore navigation errors
            }
        }

        /// <summary>
        /// With no argument, the view model creates and loads a new FirstTabView itself, then the
        /// strip is rebuilt because adding raises no Tabs notification.
        /// </summary>
        private async void AddNewTab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                await _viewModel.AddNewTabAsync();
                await CreateTabButtonsAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchAddTabErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void CloseTab_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Reads the tab position from the button's Tag. When the sender is not a Button or
                // Tag does not hold a boxed int, nothing happens.
                if (sender is Button button && button.Tag is int index)
                {
                    // CloseTabAsync also raises a Tabs change that rebuilds the strip through
                    // ViewModel_PropertyChanged, and the explicit rebuild on the next line then
                    // runs after it.
                    await _viewModel.CloseTabAsync(index);
                    await CreateTabButtonsAsync();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchCloseTabErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void TabButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender is Button button && button.Tag is int index)
                {
                    await _viewModel.SelectTabAsync(index);
                    // Restyling is called explicitly because selecting the tab that is already
                    // selected raises no SelectedTab change, so the handler would not run.
                    UpdateTabButtonStyles();
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchSelectTabErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private async void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                // The strip is rebuilt from whatever Tabs holds at load time, even if
                // initialization started in the constructor has not finished yet.
                await CreateTabButtonsAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(string.Format(TranslationSource.Instance["TouchLoadUiErrorFormat"], ex.Message), TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }
    }
}

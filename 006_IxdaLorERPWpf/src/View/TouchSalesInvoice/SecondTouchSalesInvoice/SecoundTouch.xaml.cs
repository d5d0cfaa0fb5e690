/*
 * Shows one sales view per tab in a touch window, building the tab strip by hand in code and
 * keeping it in step with the view model. The constructor sets the view model as data context,
 * subscribes to its change notifications, then starts an unawaited initialization that adds the
 * given view as the first tab and builds the strip. Each tab becomes a grid holding a select
 * button and an overlaid close button, both bound to view-model commands with the tab's position
 * as parameter. A SelectedTab notification restyles buttons and swaps the content host, a Tabs
 * notification rebuilds the whole strip, and a CurrentContent notification updates the host
 * through the dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxdaLor.ERP.Wpf.Localization;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice.SecondTouchSalesInvoice
{
    public partial class SecoundTouch : Window
    {
        /// <summary>
        /// Maps each generated select button to its tab. It is cleared and refilled on every
        /// rebuild, and UpdateTabButtonStyles walks it to restyle buttons.
        /// </summary>
        private readonly Dictionary<Button, ITabItem> _buttonToTabMap = new();

        public SecoundTouchViewModel _viewModel;

        public SecoundTouch(SecondTabView content)
        {
            InitializeComponent();
            _viewModel = new SecoundTouchViewModel();
            this.DataContext = _viewModel;

            // Subscribed before initialization starts, so the SelectedTab and CurrentContent
            // notifications raised while the first tab is added already reach the handler and fill
            // the content host.
            _viewModel.PropertyChanged += ViewModel_PropertyChanged;

            // The task is discarded, so the constructor can return before any tab exists;
            // InitializeAsync catches its own errors and reports them in a dialog.
            var _ = InitializeAsync(content);
        }

        private async Task InitializeAsync(SecondTabView content)
        {
            try
            {
                await _viewModel.InitializeAsync(content);

                // The strip is built from the view model's Tabs, so the first tab has to be added
                // before the buttons are created.
                await CreateTabButtonsAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["SystemInitializationError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private async Task CreateTabButtonsAsync()
        {
            try
            {
                // Clearing both the panel and the map first means a rebuild never leaves stale
                // cells whose command parameters point at old positions.
                Multi.Children.Clear();
                _buttonToTabMap.Clear();

                for (int i = 0; i < _viewModel.Tabs.Count; i++)
                {
                    // Awaited one at a time, so cells appear in list order and i is the position
                    // the cell's commands will pass back.
                    await CreateTabButtonAsync(_viewModel.Tabs[i], i);
                }

                // Applied after every button exists, so the selected tab's button gets the active
                // style.
                UpdateTabButtonStyles();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["TabButtonsCreateError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds a 60×60 "+" button bound to AddTabCommand and appends it to the strip panel.
        /// </summary>
        private async Task CreateAddButtonAsync()
        {
            try
            {
                var addButton = new Button
                {
                    Height = 60,
                    Width = 60,
                    Margin = new Thickness(5)
                };

                var content = new TextBlock
                {
                    Text = "+",
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };

                addButton.Content = content;
                addButton.Style = (Style)FindResource("AddButtonStyle");
                addButton.Command = _viewModel.AddTabCommand;
                addButton.ToolTip = TranslationSource.Instance["AddNewTabTooltip"];

                Multi.Children.Add(addButton);

                // Awaiting a completed task keeps the async signature; all of the work above runs
                // synchronously.
                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["AddTabButtonCreateError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Builds one tab cell: a 100×80 single-cell grid with a select button filling it and a
        /// 30×30 close button at its top-right corner. Both commands receive index, the position at
        /// build time, so the cell stays correct only until Tabs changes and the strip is rebuilt.
        /// </summary>
        private async Task CreateTabButtonAsync(ITabItem tab, int index)
        {
            try
            {
                var tabContainer = new Grid
                {
                    Width = 100,
                    Height = 80,
                    Margin = new Thickness(0)
                };

                tabContainer.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                tabContainer.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                var tabButton = new Button
                {
                    Name = $"btn{index}",
                };

                var titleText = new TextBlock
                {
                    Text = tab.Title,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Stretch,
                    VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                    FontSize = 14,
                    FontWeight = FontWeights.Bold
                };

                tabButton.Content = titleText;
                tabButton.Command = _viewModel.SelectTabCommand;
                tabButton.CommandParameter = index;
                // The tooltip number is one-based: index 0 shows 1.
                tabButton.ToolTip = string.Format(TranslationSource.Instance["TabNumberTooltip"], index + 1);
                tabButton.Margin = new Thickness(5);

                var closeButton = new Button
                {
                    Content = "×",
                    Width = 30,
                    Height = 30,
                    Style = (Style)FindResource("CloseButtonStyle"),
                    Command = _viewModel.CloseTabCommand,
                    CommandParameter = index,
                    ToolTip = TranslationSource.Instance["CloseTabTooltip"],
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Right,
                    VerticalAlignment = System.Windows.VerticalAlignment.Top,
                    Margin = new Thickness(5)
                };

                // Both buttons share row 0, column 0 so they overlap; the close button's alignment
                // puts it in the corner.
                Grid.SetRow(tabButton, 0);
                Grid.SetColumn(tabButton, 0);
                Grid.SetRow(closeButton, 0);
                Grid.SetColumn(closeButton, 0);

                tabContainer.Children.Add(tabButton);
                // Added after the select button, so it is drawn on top and takes clicks in the
                // corner.
                tabContainer.Children.Add(closeButton);

                Multi.Children.Add(tabContainer);

                // Registered both here, for styling, and in the view model's own lookup.
                _buttonToTabMap[tabButton] = tab;
                _viewModel.AddButtonMapping(tabButton, tab);

                await Task.CompletedTask;
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["TabCreateErrorAt"], index, ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Makes button styles and IsActive flags agree with the view model's selection, then shows
        /// the selected tab's content.
        /// </summary>
        private void UpdateTabButtonStyles()
        {
            try
            {
                // The first pass styles every button from the tab's current IsActive flag.
                foreach (var mapping in _buttonToTabMap)
                {
                    var button = mapping.Key;
                    var tab = mapping.Value;

                    ApplyTabButtonStyle(button, tab.IsActive);
                }

                // The second pass corrects any tab whose flag disagrees with SelectedTab and
                // writes the flag back. For example, SelectTabAsync assigns SelectedTab before
                // setting IsActive, so when this runs from that notification the newly selected
                // tab is still inactive and is switched on here.
                foreach (var mapping in _buttonToTabMap)
                {
                    var button = mapping.Key;
                    var tab = mapping.Value;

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

                // With no selected tab the host keeps whatever it already showed.
                if (SalesContent != null && _viewModel.SelectedTab != null)
                {
                    SalesContent.Content = _viewModel.CurrentContent;
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["TabButtonStylesUpdateError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Picks one of two named resource styles; FindResource throws when a key is missing, which
        /// the catch turns into a dialog.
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
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["TabButtonStyleApplyError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case nameof(SecoundTouchViewModel.SelectedTab):
                        UpdateTabButtonStyles();
                        break;

                    case nameof(SecoundTouchViewModel.Tabs):
                        // The rebuild is started without awaiting; CreateTabButtonsAsync reports
                        // its own errors.
                        _ = CreateTabButtonsAsync();
                        break;

                    case nameof(SecoundTouchViewModel.CurrentContent):
                        // BeginInvoke queues the host update on the window's dispatcher instead of
                        // running it inside the notification.
                        Dispatcher.BeginInvoke(new Action(() =>
                        {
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
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["TabUiRefreshError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Creates a fresh SecondTabView with a null argument and adds it through the view model.
        /// That call shows a warning and adds nothing when the tab limit is reached, and the strip
        /// is rebuilt either way.
        /// </summary>
        public async void RequestNewTab()
        {
            try
            {
                var newContent = new SecondTabView(null);

                await _viewModel.AddNewTabAsync(newContent);

                await CreateTabButtonsAsync();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["NewTabCreateError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        public async void NavigateToPreviousTab()
        {
            try
            {
                // The position is -1 when nothing is selected or the selection is not in the list,
                // and then nothing happens.
                var currentIndex = _viewModel.Tabs.ToList().IndexOf(_viewModel.SelectedTab);
                if (currentIndex >= 0)
                {
                    // Wraps around: with 4 tabs, position 0 goes to 3; otherwise it moves back by
                    // one.
                    var newIndex = currentIndex > 0 ? currentIndex - 1 : _viewModel.Tabs.Count - 1;
                    await _viewModel.SelectTabAsync(newIndex);

                    // The host is set directly here as well as through the CurrentContent
                    // notification.
                    if (SalesContent != null)
                    {
                        SalesContent.Content = _viewModel.CurrentContent;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        public async void NavigateToNextTab()
        {
            try
            {
                var currentIndex = _viewModel.Tabs.ToList().IndexOf(_viewModel.SelectedTab);
                if (currentIndex >= 0)
                {
                    // Wraps around: with 4 tabs, position 3 goes to 0; otherwise it moves forward
                    // by one.
                    var newIndex = currentIndex < _viewModel.Tabs.Count - 1 ? currentIndex + 1 : 0;
                    await _viewModel.SelectTabAsync(newIndex);

                    if (SalesContent != null)
                    {
                        SalesContent.Content = _viewModel.CurrentContent;
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void Button_NewInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {

                // RequestNewTab catches and reports its own errors.
                RequestNewTab();
            }
            catch (Exception ex)
            {
                MessageBox.Show(
                    string.Format(TranslationSource.Instance["NewInvoiceCreateError"], ex.Message),
                    TranslationSource.Instance["ErrorDialogTitle"],
                    MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }
    }
}

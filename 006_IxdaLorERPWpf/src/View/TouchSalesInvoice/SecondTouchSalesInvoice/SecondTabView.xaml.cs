/*
 * Code-behind for one touch sales-invoice tab. It builds a SecondFormViewModel with a mediator
 * from the service provider and binds it as DataContext. It then reacts to the view model's events
 * by scrolling grids, opening dialogs and putting focus back on the item search box. One
 * constructor starts a new invoice, optionally seeded with detail rows, and loads through
 * LoadAsync; the other opens a stored invoice by id and loads through GetSalesInvoiceAsync. Both
 * load paths then focus the search box and start a one-second clock that the Unloaded handler
 * stops. Modal editors receive this same view model, so their edits apply to this invoice, and tab
 * navigation is handed to an enclosing SecoundTouch window found by walking the visual tree.
 */
using DotNetKit.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Helpers.TouchInvoiceHelper;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.FastMenus;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using AutoCompleteComboBoxSetting = IxdaLor.ERP.Wpf.Controls.AutoCompleteComboBoxSetting;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice.SecondTouchSalesInvoice
{
    public partial class SecondTabView : UserControl, IxdaLorApp.IWindow
    {
        /// <summary>
        /// View model shared by this view and every dialog it opens; it is built once in a
        /// constructor and never replaced.
        /// </summary>
        private readonly ViewModel.TouchSalesInvoice.SecondFormViewModel _viewModel;
        /// <summary>
        /// Used to show localized error and info messages, to open the on-screen keyboard and to
        /// supply the background brush for popup windows.
        /// </summary>
        private readonly IxdaLorApp.ERPServices _services;
        /// <summary>
        /// Clock timer; it is null until a Loaded handler runs and is set back to null on Unload,
        /// so it exists only while the view is in the visual tree.
        /// </summary>
        private DispatcherTimer _timeTimer;

        /// <summary>
        /// Starts a new invoice. When items is non-null, the rows are copied into the view model
        /// and the totals are computed before the view is shown.
        /// </summary>
        public SecondTabView(List<ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow> items = null)
        {
            InitializeComponent();
            _services = new IxdaLorApp.ERPServices();

            var mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<MediatR.IMediator>();
            _viewModel = new ViewModel.TouchSalesInvoice.SecondFormViewModel(this, mediator);
            DataContext = _viewModel;

            // Each piece of text typed in the customer autocomplete box is written into
            // SearchTargetAccount, which drives the account search.
            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(n => _viewModel.SearchTargetAccount = n);
            Loaded += SecondTabView_Loaded;
            Unloaded += SecondTabView_Unloaded;
            // Both constructors subscribe to these view-model events so that each one ends with
            // the grid scrolled or the search box focused again.
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += ViewModel_SelectAndFoucsItemCmb;
            _viewModel.FastMenuLoaded += ViewModel_FastMenuLoaded;
            _viewModel.OnItemAdded += ViewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;
            // Seeding runs after all subscriptions and before Loaded, so the later LoadAsync call
            // sees the rows already in place.
            if (items != null) { InitialSalesItems(items); }
        }

        /// <summary>
        /// Opens a stored invoice by id. Its data is fetched in the Loaded handler instead of the
        /// constructor, so the async call runs once the view is attached.
        /// </summary>
        public SecondTabView(Guid salesInvoiceId, bool isEditProcess = false)
        {
            InitializeComponent();
            _services = new IxdaLorApp.ERPServices();

            var mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<MediatR.IMediator>();
            // The edit flag is set in the object initializer, so it is already in place before
            // DataContext is assigned and before the invoice is loaded.
            _viewModel = new ViewModel.TouchSalesInvoice.SecondFormViewModel(salesInvoiceId, this, mediator)
            {
                IsEditProcess = isEditProcess // Set the edit process flag from constructor parameter
            };
            DataContext = _viewModel;
            AutoCompleter.Setting = new AutoCompleteComboBoxSetting(n => _viewModel.SearchTargetAccount = n);

            // This path uses its own Loaded handler, which fetches the invoice rather than calling
            // LoadAsync.
            Loaded += SecondTabView_OpenSalesInvoiceLoaded;
            Unloaded += SecondTabView_Unloaded;
            _viewModel.RemoveSalesDetailRowComplete += ViewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += ViewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += ViewModel_SelectAndFoucsItemCmb;
            _viewModel.FastMenuLoaded += ViewModel_FastMenuLoaded;
            _viewModel.OnItemAdded += ViewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += ViewModel_OpenItemsSameBarcodeView;
            _viewModel.OnEditeInvoiceSucceded += _viewModel_OnEditeInvoiceSucceded;
        }

        private void _viewModel_OnEditeInvoiceSucceded(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// The search box gets focus and the clock starts only after the invoice has loaded, so
        /// focus is not taken while the data is still missing.
        /// </summary>
        private async void SecondTabView_OpenSalesInvoiceLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetSalesInvoiceAsync();
            FocusCmb();
            InitializeTimeTimer();
        }

        /// <summary>
        /// Runs when one barcode matches several items. The pairs are shown in a modal list, and
        /// the user's pick is sent back through Window_OnSelectItem.
        /// </summary>
        private void ViewModel_OpenItemsSameBarcodeView(object sender, System.Collections.ObjectModel.ObservableCollection<Core.Shared.KeyValuePair> e)
        {
            var win = new ItemsSameBarcodView(e);
            // The handler is attached before ShowDialog because ShowDialog blocks until the list
            // window closes.
            win.OnSelectItem += Window_OnSelectItem;
            win.ShowDialog();
        }

        /// <summary>
        /// Passes the chosen key/value pair to the view model, which sets it as the selected item.
        /// </summary>
        private async void Window_OnSelectItem(object sender, Core.Shared.KeyValuePair e)
        {
            await _viewModel.SetSelectedItem(e);
        }

        /// <summary>
        /// Keeps a newly added or updated invoice line visible by scrolling the invoice grid to the
        /// selected detail row.
        /// </summary>
        private void ViewModel_OnItemAdded(object sender, EventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
                InvoiceItemGrid.ScrollIntoView(_viewModel.SelectedSalesDetail);
        }

        /// <summary>
        /// Keeps the highlighted search result visible, for example after Up or Down moves the
        /// selection in TxtItemName_PreviewKeyDown.
        /// </summary>
        private void _viewModel_OnSearchSelectedItemChange(object sender, EventArgs e)
        {
            if (_viewModel.SelectedItem != null)
                ItemGrid.ScrollIntoView(_viewModel.SelectedItem);
        }

        /// <summary>
        /// Builds one colored button per fast menu in FastMenuPanel. A click on a button opens that
        /// menu's items in a modal FastMenuItems window tied to this view model.
        /// </summary>
        private void ViewModel_FastMenuLoaded()
        {
            // When the setting selects the separate fast-menu display, no buttons are built here
            // and the panel stays empty.
            if (IxdaLorApp.ERPSettingProperty.SelectedFastMenuType == (int)Core.Models.Enums.FastMenuDisplayType.Separate) return;

            var colors = new[]
            {
                "#FFC107",
                "#FFC107",
                "#9C27B0",
                "#03A9F4",
                "#8BC34A",
                "#03A9F4",
                "#8BC34A",
                "#FF9800",
            };

            // Colors are cycled by position: with eight entries, the ninth menu (index 8) gets 8 %
            // 8 = 0, the first color, and the tenth gets the second.
            var colorIndex = 0;
            foreach (var fastMenu in _viewModel.FastMenus)
            {
                var color = colors[colorIndex % colors.Length];

                colorIndex++;
                // The button content stacks an icon chosen from the menu name above the name
                // itself, wrapped and centered in white text.
                var contentStackPanel = new StackPanel { Orientation = Orientation.Vertical, HorizontalAlignment = HorizontalAlignment.Center, VerticalAlignment = VerticalAlignment.Center };
                contentStackPanel.Children.Add(new TextBlock { Text = GetCategoryIcon(fastMenu.Name), FontSize = 30, HorizontalAlignment = HorizontalAlignment.Center, Foreground = Brushes.White, Margin = new Thickness(0, 0, 0, 5) });
                contentStackPanel.Children.Add(new TextBlock { Text = fastMenu.Name, TextWrapping = TextWrapping.Wrap, TextAlignment = TextAlignment.Center, HorizontalAlignment = HorizontalAlignment.Center, Foreground = Brushes.White, FontSize = 14, FontWeight = FontWeights.Bold });
                var categoryButton = new Button
                {
                    Height = 80,
                    Width = 180,
                    Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color)),
                    Foreground = Brushes.White,
                    FontSize = 14,
                    FontWeight = FontWeights.Bold,
                    Margin = new Thickness(10),
                    Cursor = Cursors.Hand,
                    Content = contentStackPanel,
                    BorderThickness = new Thickness(0)
                };

                // Apply rounded corners template
                var borderFactory = new FrameworkElementFactory(typeof(Border)) { Name = "border" };
                // The Border's background is template-bound to the Button's Background. Without
                // this binding, the hover handlers would change the Background property but the
                // rounded border would keep the old color.
                borderFactory.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Button.BackgroundProperty));
                borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(8));
                borderFactory.SetValue(Border.PaddingProperty, new Thickness(10));
                var presenterFactory = new FrameworkElementFactory(typeof(ContentPresenter));
                presenterFactory.SetValue(FrameworkElement.HorizontalAlignmentProperty, HorizontalAlignment.Center);
                presenterFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Center);
                borderFactory.AppendChild(presenterFactory);
                categoryButton.Template = new ControlTemplate(typeof(Button))
                {
                    VisualTree = borderFactory
                };

                // Add hover effect
                categoryButton.MouseEnter += (s, e) =>
                {
                    if (s is Button btn)
                    {
                        // The cast holds because every button here is given a SolidColorBrush when
                        // it is created.
                        var originalColor = ((SolidColorBrush)btn.Background).Color;
                        // Each color channel is scaled to 90% and alpha is kept, so a channel
                        // value of 200 becomes 180, and a channel of 255 becomes 229 once the cast
                        // drops the fraction.
                        var darkerColor = System.Windows.Media.Color.FromArgb(
                            originalColor.A,
                            (byte)(originalColor.R * 0.9),
                            (byte)(originalColor.G * 0.9),
                            (byte)(originalColor.B * 0.9));
                        btn.Background = new SolidColorBrush(darkerColor);
                    }
                };

                categoryButton.MouseLeave += (s, e) =>
                {
                    if (s is Button btn)
                    {
                        // The base color is rebuilt from the captured color string, not from the
                        // current brush, so repeated enter and leave events never darken the
                        // button step by step.
                        btn.Background = new SolidColorBrush((Color)ColorConverter.ConvertFromString(color));
                    }
                };

                // Add click event
                categoryButton.Click += (s, e) =>
                {
                    // The lambda captures the fastMenu of its own loop pass, so each button opens
                    // the menu it was built for.
                    var fastMenuItems = new FastMenuItems(fastMenu.Id, _viewModel);
                    fastMenuItems.ShowDialog();
                };

                FastMenuPanel.Children.Add(categoryButton);
            }
        }

        /// <summary>
        /// Tests the name against fixed substrings in order, and the first match decides the icon.
        /// A name that contains several of them gets the icon of the earliest test, and a name with
        /// no match gets the box icon.
        /// </summary>
        private string GetCategoryIcon(string categoryName)
        {
            // Return appropriate icon based on category name
            if (categoryName.Contains("وجبات سريعة") || categoryName.Contains("سريعة"))
                return "🍔";
            if (categoryName.Contains("ألبان") || categoryName.Contains("بيض"))
                return "🥛";
            if (categoryName.Contains("حلويات"))
                return "🍰";
            if (categoryName.Contains("معلبات"))
                return "🥫";
            if (categoryName.Contains("أخرى"))
                return "📦";
            if (categoryName.Contains("مشروبات"))
                return "🥤";
            if (categoryName.Contains("مخبوزات"))
                return "🍞";
            if (categoryName.Contains("مثلجات"))
                return "🍦";
            return "📦"; // Default box icon
        }

        /// <summary>
        /// Focuses the item search box and selects its text, so the next key press or scan replaces
        /// the old query.
        /// </summary>
        private void ViewModel_SelectAndFoucsItemCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }

        private void ViewModel_CreateInvoiceComplete()
        {
            FocusCmb();
        }

        private void ViewModel_RemoveSalesDetailRowComplete()
        {
            FocusCmb();
        }

        /// <summary>
        /// Loads the data for a new invoice, then focuses the search box and starts the clock.
        /// </summary>
        private async void SecondTabView_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            FocusCmb();
            InitializeTimeTimer();
        }

        /// <summary>
        /// A new timer is created on each Loaded event. The previous one is stopped and released in
        /// SecondTabView_Unloaded.
        /// </summary>
        private void InitializeTimeTimer()
        {
            _timeTimer = new DispatcherTimer();
            _timeTimer.Interval = TimeSpan.FromSeconds(1); // Update every second
            _timeTimer.Tick += TimeTimer_Tick;
            _timeTimer.Start();

            // Update immediately
            UpdateTime();
        }

        private void TimeTimer_Tick(object sender, EventArgs e)
        {
            UpdateTime();
        }

        /// <summary>
        /// TimeDisplay is checked for null so that a tick after the template is gone does nothing
        /// instead of throwing.
        /// </summary>
        private void UpdateTime()
        {
            if (TimeDisplay != null)
            {
                var now = DateTime.Now;
                // Uses the 12-hour format with a localized AM/PM suffix. At 14:05 this gives
                // "02:05" plus the PM text, because Hour 14 >= 12; at 00:30 it gives "12:30" plus
                // the AM text.
                string timeString = now.ToString("hh:mm");
                string timePeriod = now.Hour >= 12 ? TranslationSource.Instance["TimePeriodPm"] : TranslationSource.Instance["TimePeriodAm"];
                TimeDisplay.Text = $"{timeString} {timePeriod}";
            }
        }

        /// <summary>
        /// Almost every handler ends here, so the search box is ready for the next barcode scan or
        /// keyboard entry after each touch action.
        /// </summary>
        private void FocusCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }

        /// <summary>
        /// Returns a new empty list on each call.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // The payment method window receives this view model, so the choice made there is
            // stored on the current invoice.
            var win = new PaymentMethodWindow(_viewModel);
            win.ShowDialog();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // The price editor opens only when an invoice line is selected; focus returns to the
            // search box either way.
            if (_viewModel.SelectedSalesDetail != null)
            {
                var win = new TouchPriceView(_viewModel);
                win.ShowDialog();
            }
            FocusCmb();
        }

        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            // Switches the measure unit of the selected line; nothing happens when no line is
            // selected.
            if (_viewModel.SelectedSalesDetail != null)
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
            FocusCmb();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // The discount dialog opens whether or not a line is selected; what it changes is
            // decided inside TouchDiscountView.
            var win = new TouchDiscountView(_viewModel);
            win.ShowDialog();
            FocusCmb();
        }

        private async void Button_Click_4(object sender, RoutedEventArgs e)
        {
            // "0" is the text the field is reset to after a successful change, so pressing the
            // button again without new input does nothing.
            if (_viewModel.SelectedSalesDetail != null && _viewModel.StrNewQuentity != "0")
            {
                // The text typed on the numeric screen is parsed into NewQuantity before the view
                // model applies it.
                _viewModel.NewQuantity = NumericScreenHelper.ConvertToDecimal(_viewModel.StrNewQuentity);
                // The input is cleared only when the change succeeds, so after a failure the typed
                // value stays on screen to be corrected.
                if (await _viewModel.OnNewQuantityChange())
                    _viewModel.StrNewQuentity = "0";
            }
            FocusCmb();
        }

        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            // Show Invoice1 window directly
            TouchInvoiceHelper.ShowSecondInvoiceWindowByName("Invoice1");
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            // Show Invoice2 window directly
            TouchInvoiceHelper.ShowSecondInvoiceWindowByName("Invoice2");
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            // Show Invoice3 window directly
            TouchInvoiceHelper.ShowSecondInvoiceWindowByName("Invoice3");
        }

        /// <summary>
        /// Asks the hosting SecoundTouch window to show the previous tab. If the view sits
        /// elsewhere, a single-tab message is shown; any exception is shown with its message.
        /// </summary>
        private void Button_PreviousInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Find the parent SecoundTouch window
                var parentWindow = FindParentWindow(this);
                if (parentWindow is SecoundTouch secondTouch)
                {
                    // Try to navigate to previous tab using the window's method
                    secondTouch.NavigateToPreviousTab();
                }
                else
                {
                    // If no parent window or SecoundTouch, show a message
                    _services.DisplayMessage(TranslationSource.Instance["TabNavigationSingleTab"]);
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["TabNavigatePreviousError"], ex.Message));
            }

            FocusCmb();
        }

        /// <summary>
        /// Same as the previous-tab handler, but moves to the next tab.
        /// </summary>
        private void Button_NextInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Find the parent SecoundTouch window
                var parentWindow = FindParentWindow(this);
                if (parentWindow is SecoundTouch secondTouch)
                {
                    // Try to navigate to next tab using the window's method
                    secondTouch.NavigateToNextTab();
                }
                else
                {
                    // If no parent window or SecoundTouch, show a message
                    _services.DisplayMessage(TranslationSource.Instance["TabNavigationSingleTab"]);
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["TabNavigateNextError"], ex.Message));
            }

            FocusCmb();
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            FocusCmb();
        }

        /// <summary>
        /// Asks the SecoundTouch host for a new tab. Outside such a host, it opens a blank
        /// SecondTabView through TabHost, which starts an invoice with no seeded rows.
        /// </summary>
        private void Button_NewInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Find the parent SecoundTouch window
                var parentWindow = FindParentWindow(this);
                if (parentWindow is SecoundTouch secondTouch)
                {
                    // Use the window's method to request new tab
                    secondTouch.RequestNewTab();
                }
                else
                {
                    // If no parent window or SecoundTouch, create a new tab directly
                    TabHost.Open($"SalesInvoicesForm", new SecondTabView()
                        , TranslationSource.Instance["SalesInvoiceTitle"]);
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["NewInvoiceRequestError"], ex.Message));
            }

            FocusCmb();
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the first Window found, or
        /// null when it reaches a root that is not a Window.
        /// </summary>
        private Window FindParentWindow(DependencyObject child)
        {
            var parent = VisualTreeHelper.GetParent(child);

            if (parent == null) return null;

            if (parent is Window window)
                return window;

            return FindParentWindow(parent);
        }

        private void UpdateInvoiceButtons()
        {
        }

        /// <summary>
        /// Any exception from the refresh is swallowed, so the caller goes on without showing an
        /// error.
        /// </summary>
        private void UpdateAllWindowsNavigation()
        {
            try
            {
                UpdateNavigationButtonsDirect();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        private void UpdateNavigationButtons()
        {
            UpdateNavigationButtonsDirect();
        }

        /// <summary>
        /// Shows the 1-based position of the host's selected tab in the CurrentInvoiceNumber text
        /// block; in every other case it shows "1".
        /// </summary>
        public void UpdateNavigationButtonsDirect()
        {
            try
            {
                // Find the parent SecoundTouch window
                var parentWindow = FindParentWindow(this);
                if (parentWindow is SecoundTouch secondTouch)
                {
                    // Get current tab information from ViewModel
                    var viewModel = secondTouch._viewModel;
                    // The host's tab collection is copied to a list so that IndexOf can be used on
                    // it.
                    var tabs = viewModel.Tabs.ToList();
                    var currentTab = viewModel.SelectedTab;

                    // Update invoice number display
                    if (currentTab != null && tabs.Count > 1)
                    {
                        // The selected tab at index 2 is shown as "3". If the selected tab is not
                        // in the copied list, IndexOf gives -1 and "0" is shown.
                        var currentIndex = tabs.IndexOf(currentTab);
                        var currentInvoiceNumber = GetCurrentInvoiceNumber();
                        if (currentInvoiceNumber != null)
                        {
                            currentInvoiceNumber.Text = (currentIndex + 1).ToString();
                        }
                    }
                    else
                    {
                        // Single tab - show 1
                        var currentInvoiceNumber = GetCurrentInvoiceNumber();
                        if (currentInvoiceNumber != null)
                        {
                            currentInvoiceNumber.Text = "1";
                        }
                    }
                }
                else
                {
                    // If no parent window or SecoundTouch, show 1
                    var currentInvoiceNumber = GetCurrentInvoiceNumber();
                    if (currentInvoiceNumber != null)
                    {
                        currentInvoiceNumber.Text = "1";
                    }
                }
            }
            catch (Exception)
            {
                // Fallback to showing 1
                var currentInvoiceNumber = GetCurrentInvoiceNumber();
                if (currentInvoiceNumber != null)
                {
                    currentInvoiceNumber.Text = "1";
                }
            }
        }

        private void UpdateCurrentInvoiceNumber()
        {
            var currentInvoiceNumberElement = this.FindName("CurrentInvoiceNumber") as TextBlock;
            if (currentInvoiceNumberElement != null)
            {
                currentInvoiceNumberElement.Text = "1";
            }
        }

        /// <summary>
        /// Looks up the element by its XAML name and returns null when no TextBlock has that name,
        /// so every caller checks for null.
        /// </summary>
        private TextBlock GetCurrentInvoiceNumber()
        {
            return this.FindName("CurrentInvoiceNumber") as TextBlock;
        }

        private void CleanupInvisibleWindows()
        {
        }

        /// <summary>
        /// Stops the timer and detaches its Tick handler, so an unloaded view no longer gets ticks;
        /// the next Loaded event creates a fresh timer.
        /// </summary>
        private void SecondTabView_Unloaded(object sender, RoutedEventArgs e)
        {
            // Stop and cleanup the timer when the view is unloaded
            if (_timeTimer != null)
            {
                _timeTimer.Stop();
                _timeTimer.Tick -= TimeTimer_Tick;
                _timeTimer = null;
            }
        }

        /// <summary>
        /// After a Yes confirmation, closes the window that hosts this view. Errors are shown
        /// through the localized logout error message.
        /// </summary>
        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Confirm logout
                var result = MessageBox.Show(
                    TranslationSource.Instance["LogoutConfirmQuestion"],
                    TranslationSource.Instance["LogoutConfirmTitle"],
                    MessageBoxButton.YesNo,
                    MessageBoxImage.Question);

                if (result == MessageBoxResult.Yes)
                {
                    // Close the current window (SecondTouch window)
                    var parentWindow = FindParentWindow(this);
                    // The visual-tree walk is tried first, and Window.GetWindow is the fallback
                    // when it finds nothing.
                    if (parentWindow != null)
                    {
                        parentWindow.Close();
                    }
                    else
                    {
                        // If no parent window found, close the current window
                        var currentWindow = Window.GetWindow(this);
                        currentWindow?.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["LogoutError"], ex.Message));
            }
        }

        private int GetCurrentInvoiceIndex()
        {
            return 0;
        }

        private string GetCurrentInvoiceName()
        {
            return "title";
        }

        /// <summary>
        /// Replaces the detail rows with the given list and sets both the net and the total to the
        /// sum of the rows' NetValue. Rows of 10 and 15.5 give 25.5 for both values; an empty list
        /// gives 0.
        /// </summary>
        private void InitialSalesItems(List<ViewModel.SalesInvoices.SalesInvoiceDetail.InputDetailGridRow> items)
        {
            _viewModel.SalesDetailRows = new(items);
            _viewModel.NetValue = _viewModel.SalesDetailRows.Sum(r => r.NetValue);
            _viewModel.TotalValue = _viewModel.NetValue;
        }

        /// <summary>
        /// Up and Down move the selection in the result list. Nothing happens when there are no
        /// results. After Up or Down, the caret is put at the end of the text.
        /// </summary>
        private async void TxtItemName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel.ItemRows.Count == 0) return;

            if (e.Key == Key.Down)
            {
                _viewModel.ChangeSelectedItem(true);
            }
            else if (e.Key == Key.Up)
            {
                _viewModel.ChangeSelectedItem(false);
            }
            else if (e.Key == Key.Enter)
            {
                var selectedItem = _viewModel.SelectedItem;
            }
            if (e.Key == Key.Down || e.Key == Key.Up)
                TxtItemName.Select(TxtItemName.Text.Length, 0);
        }

        /// <summary>
        /// Enter on a value made only of digits is handled as a barcode scan; any other text falls
        /// through to normal key handling.
        /// </summary>
        private async void TxtItemName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter &&
                !string.IsNullOrWhiteSpace(_viewModel.SearchItemName)
                && _viewModel.SearchItemName.All(char.IsDigit))
            {
                // The key is marked handled before the first await, because once the handler
                // yields it is too late to stop the event from being processed further.
                e.Handled = true;
                // Waits for the search started by the typing, so that ItemRows reflects the full
                // scanned code.
                await _viewModel.WaitForCurrentSearchAsync();
                // When exactly one search result matches, it is selected and applied directly and
                // the barcode lookup is skipped.
                if (_viewModel.ItemRows.Count == 1)
                {
                    _viewModel.SelectedItem = _viewModel.ItemRows.First();
                    await _viewModel.OnSelectedItemChange();
                    return;
                }

                // Otherwise the exact barcode lookup runs, and a false result shows the not-found
                // message.
                if (!await _viewModel.GetItemByBarCodeAsync())
                {
                    _services.DisplayMessage(Messages.ItemNotFoundOrNotExistInInventory);
                    // Text is reselected for a rescan only when the barcode combo is visible.
                    if (_viewModel.CmbBarcodeVisibility)
                    {
                        TxtItemName.SelectAll();
                        TxtItemName.Focus();
                    }
                }
            }
        }

        /// <summary>
        /// Double-clicking a result row applies the current selection through OnSelectedItemChange,
        /// then returns focus to the search box.
        /// </summary>
        private async void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            await _viewModel.OnSelectedItemChange();
            FocusCmb();
        }

        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            // Opens the paid-amount editor for this invoice, then refocuses the search box once
            // the dialog closes.
            var win = new TouchPaidValueView(_viewModel);
            win.ShowDialog();
            FocusCmb();
        }

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            // A helper supplies the title and view, which are hosted in a maximized, centered
            // modal window with the app icon and background brush.
            var recoveredSaleInfo = OpenViewHelper.GetAppropriateRecoveredSaleView();
            var win = new Window { Title = recoveredSaleInfo.Title };
            win.Content = recoveredSaleInfo.View;
            win.Icon = ImageExtentsion.GetImageSource("logo_1.png");
            win.Background = _services.GetImageBrush();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.WindowState = WindowState.Maximized;
            win.ShowDialog();
        }

        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            // Opens the sales invoice list in a maximized modal window with the same icon and
            // background as the other popups.
            var win = new Window { Title = TranslationSource.Instance["SalesWindowTitle"] };
            win.Content = new SalesInvoicesIndex();
            win.Icon = ImageExtentsion.GetImageSource("logo_1.png");
            win.Background = _services.GetImageBrush();
            win.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            win.WindowState = WindowState.Maximized;
            win.ShowDialog();
        }

        private void BtnAddShortCustomer_Click(object sender, RoutedEventArgs e)
        {
            var win = new CustomerShortFormView();
            // The success handler is attached before the modal dialog opens, so a customer created
            // there is added and selected on this invoice.
            win.OnSuccessCreate += ShortCreateCustomer_OnSuccessCreate;
            win.ShowDialog();
            FocusCmb();
        }

        private void ShortCreateCustomer_OnSuccessCreate(object sender, ViewModel.Customer.SuccessCreateEventArgs e)
        {
            // The customer is added to the list before it is selected, so the selection refers to
            // an item that the combo already holds.
            _viewModel.TargetAccounts.Add(e.Customer);
            _viewModel.SelectedTargetAccount = e.Customer;
        }

        private void BtnKeyboard_Click(object sender, RoutedEventArgs e)
        {
            // Focus is set before the keyboard opens and queued again at Input priority, so the
            // search box gets focus back after pending higher-priority work has run.
            FocusCmb();
            _services.DisplayWindowsKeyboard();
            Dispatcher.BeginInvoke(new Action(FocusCmb),
                         System.Windows.Threading.DispatcherPriority.Input);
        }

        private void BtnFastMenu_Click(object sender, RoutedEventArgs e)
        {
            // Opens the extended fast-menu view in a modal window with this view model, so its
            // items are added to this invoice.
            var win = new FastMenuExtendIndex(_viewModel);
            win.ShowDialog();
        }

        /// <summary>
        /// Releasing the mouse on a result row sends focus back to the search box, so the next scan
        /// goes there and not to the grid.
        /// </summary>
        private void DataGridRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FocusCmb();
        }

        // Focus Management Event Handlers
        private void AutoCompleter_GotFocus(object sender, RoutedEventArgs e)
        {
            // On focus, the customer box border gets a thicker accent outline (2); LostFocus sets
            // it back to the neutral color at thickness 1.
            if (CustomerComboBorder != null)
            {
                CustomerComboBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CAF50"));
                CustomerComboBorder.BorderThickness = new Thickness(2);
            }
        }

        private void AutoCompleter_LostFocus(object sender, RoutedEventArgs e)
        {
            if (CustomerComboBorder != null)
            {
                CustomerComboBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#BDBDBD"));
                CustomerComboBorder.BorderThickness = new Thickness(1);
            }
        }

        private void TxtItemName_GotFocus(object sender, RoutedEventArgs e)
        {
            // The search box border is highlighted while it has focus and set back when focus
            // leaves, the same as the customer box.
            if (SearchItemBorder != null)
            {
                SearchItemBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CAF50"));
                SearchItemBorder.BorderThickness = new Thickness(2);
            }
        }

        private void TxtItemName_LostFocus(object sender, RoutedEventArgs e)
        {
            if (SearchItemBorder != null)
            {
                SearchItemBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#BDBDBD"));
                SearchItemBorder.BorderThickness = new Thickness(1);
            }
        }

        private void TxtPaid_GotFocus(object sender, RoutedEventArgs e)
        {
            // The paid-value border follows the same pattern: thickness 2 and the accent color
            // while focused, thickness 1 and the neutral color when focus leaves.
            if (PaidValueBorder != null)
            {
                PaidValueBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#4CAF50"));
                PaidValueBorder.BorderThickness = new Thickness(2);
            }
        }

        private void TxtPaid_LostFocus(object sender, RoutedEventArgs e)
        {
            if (PaidValueBorder != null)
            {
                PaidValueBorder.BorderBrush = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#BDBDBD"));
                PaidValueBorder.BorderThickness = new Thickness(1);
            }
        }
    }
}

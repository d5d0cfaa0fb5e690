/*
 * Code-behind for a touch-screen sales invoice tab, which builds a FormViewModel, binds it as the
 * DataContext and turns the view model's events into scrolling, focus changes and dialogs. One
 * constructor starts a new invoice, optionally seeded with rows. The other loads an existing
 * invoice by id. The Loaded handler loads the data, focuses the item-name box and starts a
 * one-second clock that Unloaded stops again. Most handlers end by calling FocusCmb, so the
 * item-name box keeps the keyboard for barcode and search entry. Tab navigation and the
 * invoice-number display reach the hosting FirstTouch window by walking up the visual tree.
 */
using DotNetKit.Windows.Controls;
using MediatR;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Core.Models.ItemComponent;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Models.FastMenus;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Wpf.Controls;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.ItemsSameBarcod;
using IxdaLor.ERP.Wpf.View.Customer;
using IxdaLor.ERP.Wpf.View.FastMenus;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.ViewModel.Customer;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;
using FormViewModel = IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice.FormViewModel;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice.FirstTouchSalesInvoice
{
    public partial class FirstTabView : UserControl, ERP.Wpf.IxdaLorApp.IWindow
    {
        #region Property

        /// <summary>
        /// Created once in either constructor and shared with every dialog this view opens, so
        /// edits made in those dialogs act on the same invoice state.
        /// </summary>
        private readonly FormViewModel _viewModel;
        private readonly ERPServices _services;
        /// <summary>
        /// Null until Loaded runs InitializeTimeTimer, and set back to null in Unloaded; a later
        /// Loaded creates a fresh timer.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer? _timeTimer;

        #endregion



        #region Constructor

        /// <summary>
        /// Starts a new invoice; when items is non-null those rows become the invoice lines before
        /// the view is loaded.
        /// </summary>
        public FirstTabView(List<InputDetailGridRow>? items = null)
        {
            InitializeComponent();

            _services = new ERPServices();
            // The mediator comes from the application-wide service provider; GetRequiredService
            // throws if IMediator is not registered.
            IMediator mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<IMediator>();
            _viewModel = new FormViewModel(this, mediator);
            DataContext = _viewModel;

            // The auto-complete control reports the customer text being typed through this
            // callback, and the view model uses SearchTargetAccount to filter the account list.
            AutoCompleter.Setting = new ERP.Wpf.Controls.AutoCompleteComboBoxSetting((s) =>
            {
                _viewModel.SearchTargetAccount = s;
            });

            // New invoices load through LoadAsync; the id-based constructor hooks a different
            // Loaded handler that fetches the stored invoice.
            Loaded += FirstTabView_Loaded;
            Unloaded += FirstTabView_Unloaded;
            _viewModel.RemoveSalesDetailRowComplete += _viewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += _viewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += _viewModel_SelectAndFoucsItemCmb;
            _viewModel.FastMenuLoaded += _viewModel_FastMenuLoaded;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += _viewModel_OpenItemsSameBarcodeView;

            if (items != null)
            {
                InitialSalesItems(items);
            }
        }

        /// <summary>
        /// Opens a stored invoice by id; isEditProcess goes to the view model before binding, so
        /// bindings see the edit mode from the start.
        /// </summary>
        public FirstTabView(Guid salesInvoiceId, bool isEditProcess = false)
        {
            InitializeComponent();

            _services = new ERPServices();
            IMediator mediator = ServiceProviderHelper.ServiceProvider.GetRequiredService<IMediator>();
            _viewModel = new FormViewModel(salesInvoiceId, this, mediator)
            {
                IsEditProcess = isEditProcess
            };
            DataContext = _viewModel;

            AutoCompleter.Setting = new ERP.Wpf.Controls.AutoCompleteComboBoxSetting((s) =>
            {
                _viewModel.SearchTargetAccount = s;
            });

            // Same event wiring as the other constructor, except Loaded fetches the invoice by id
            // and an extra edit-success event is subscribed.
            Loaded += FirstTabView_OpenSalesInvoiceLoaded;
            Unloaded += FirstTabView_Unloaded;
            _viewModel.RemoveSalesDetailRowComplete += _viewModel_RemoveSalesDetailRowComplete;
            _viewModel.CreateInvoiceComplete += _viewModel_CreateInvoiceComplete;
            _viewModel.SelectAndFoucsItemCmb += _viewModel_SelectAndFoucsItemCmb;
            _viewModel.FastMenuLoaded += _viewModel_FastMenuLoaded;
            _viewModel.OnItemAdded += _viewModel_OnItemAdded;
            _viewModel.OnSearchSelectedItemChange += _viewModel_OnSearchSelectedItemChange;
            _viewModel.OpenItemsSameBarcodeView += _viewModel_OpenItemsSameBarcodeView;
            _viewModel.OnEditeInvoiceSucceded += _viewModel_OnEditeInvoiceSucceded;
        }

        private void _viewModel_OnEditeInvoiceSucceded(object? sender, EventArgs e)
        {
        }

        /// <summary>
        /// async void because it is an event handler. Focus and the clock are set up only after the
        /// invoice fetch completes, so an exception in GetSalesInvoiceAsync skips both.
        /// </summary>
        private async void FirstTabView_OpenSalesInvoiceLoaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.GetSalesInvoiceAsync();
            FocusCmb();
            InitializeTimeTimer();
        }

        /// <summary>
        /// Stops the clock and unhooks its Tick handler so the timer no longer calls into this view
        /// once it leaves the visual tree.
        /// </summary>
        private void FirstTabView_Unloaded(object sender, RoutedEventArgs e)
        {
            if (_timeTimer != null)
            {
                _timeTimer.Stop();
                _timeTimer.Tick -= TimeTimer_Tick;
                _timeTimer = null;
            }
        }
        /// <summary>
        /// The view model raises this with the candidate items when a barcode matches more than one
        /// item; the dialog is modal and reports the choice through OnSelectItem.
        /// </summary>
        private void _viewModel_OpenItemsSameBarcodeView(object? sender, ObservableCollection<KeyValuePair> e)
        {
            var wind = new ItemsSameBarcodView(e);
            wind.OnSelectItem += Window_OnSelectItem;
            wind.ShowDialog();
        }

        /// <summary>
        /// Passes the item picked in the same-barcode dialog back to the view model to finish the
        /// selection.
        /// </summary>
        private async void Window_OnSelectItem(object? sender, KeyValuePair e)
        {
            await _viewModel.SetSelectedItem(e);
        }

        /// <summary>
        /// Scrolls the invoice grid to the line the view model marked as selected after adding an
        /// item.
        /// </summary>
        private void _viewModel_OnItemAdded(object? sender, EventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                InvoiceItemGrid.ScrollIntoView(_viewModel.SelectedSalesDetail);
            }
        }

        /// <summary>
        /// Keeps the highlighted search result visible in the item grid, for example while the Up
        /// and Down arrows move the selection.
        /// </summary>
        private void _viewModel_OnSearchSelectedItemChange(object? sender, EventArgs e)
        {
            if (_viewModel.SelectedItem != null)
            {
                ItemGrid.ScrollIntoView(_viewModel.SelectedItem);
            }
        }

        /// <summary>
        /// Builds one button per fast-menu category in FastMenuPanel. It returns early when the
        /// setting says categories are shown separately, so this panel stays empty in that mode.
        /// </summary>
        private void _viewModel_FastMenuLoaded()
        {
            if (ERPSettingProperty.SelectedFastMenuType == (int)Core.Models.Enums.FastMenuDisplayType.Separate)
            {
                return;
            }

            // Eight colors used in turn: with ten categories, the ninth and tenth buttons reuse
            // the first two colors because colorIndex % 8 wraps 8→0 and 9→1.
            string[] colors = { "#FFC107", "#FFC107", "#9C27B0", "#03A9F4", "#8BC34A", "#03A9F4", "#8BC34A", "#FF9800" };
            int colorIndex = 0;

            foreach (var fastMenu in _viewModel.FastMenus)
            {
                string color = colors[colorIndex % colors.Length];
                colorIndex++;

                var contentPanel = new StackPanel
                {
                    Orientation = Orientation.Vertical,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    VerticalAlignment = System.Windows.VerticalAlignment.Center
                };

                // Convert Name to Icon (Emoji)
                string iconText = GetCategoryIcon(fastMenu.Name);

                // The icon sits above the category name inside the button.
                contentPanel.Children.Add(new TextBlock
                {
                    Text = iconText,
                    FontSize = 30,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    Foreground = System.Windows.Media.Brushes.White,
                    Margin = new System.Windows.Thickness(0, 0, 0, 5)
                });

                contentPanel.Children.Add(new TextBlock
                {
                    Text = fastMenu.Name,
                    TextWrapping = System.Windows.TextWrapping.Wrap,
                    TextAlignment = System.Windows.TextAlignment.Center,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Center,
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 14,
                    FontWeight = System.Windows.FontWeights.Bold
                });

                // The Background brush set here is what the template binds to and what the hover
                // handlers replace.
                var btn = new Button
                {
                    Height = 80,
                    Width = 180,
                    Content = contentPanel,
                    Background = new System.Windows.Media.SolidColorBrush((Color)ColorConverter.ConvertFromString(color)),
                    Foreground = System.Windows.Media.Brushes.White,
                    FontSize = 14,
                    FontWeight = System.Windows.FontWeights.Bold,
                    Margin = new System.Windows.Thickness(10),
                    Cursor = System.Windows.Input.Cursors.Hand,
                    BorderThickness = new System.Windows.Thickness(0)
                };

                // Create custom template with border for modern look
                var borderFactory = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.Border));
                // A template replaces the default button chrome with a rounded Border. The
                // Border's Background is template-bound to the button's Background, so the hover
                // brush changes show through.
                borderFactory.Name = "border";
                borderFactory.SetValue(System.Windows.Controls.Border.BackgroundProperty,
                    new System.Windows.TemplateBindingExtension(Button.BackgroundProperty));
                borderFactory.SetValue(System.Windows.Controls.Border.CornerRadiusProperty,
                    new System.Windows.CornerRadius(8));
                borderFactory.SetValue(System.Windows.Controls.Border.PaddingProperty,
                    new System.Windows.Thickness(10));

                // The ContentPresenter inside the Border shows the icon-and-name StackPanel,
                // centered both ways.
                var contentFactory = new System.Windows.FrameworkElementFactory(typeof(System.Windows.Controls.ContentPresenter));
                contentFactory.SetValue(System.Windows.FrameworkElement.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Center);
                contentFactory.SetValue(System.Windows.FrameworkElement.VerticalAlignmentProperty, System.Windows.VerticalAlignment.Center);

                borderFactory.AppendChild(contentFactory);
                var template = new System.Windows.Controls.ControlTemplate(typeof(Button))
                {
                    VisualTree = borderFactory
                };
                btn.Template = template;

                // Add hover effects
                btn.MouseEnter += (s, e) =>
                {
                    // Multiplies each RGB channel by 0.9 and truncates; alpha is kept. For #FFC107
                    // that gives R 255→229, G 193→173 and B 7→6.
                    if (s is Button b)
                    {
                        // Get the color from Background property
                        if (b.Background is System.Windows.Media.SolidColorBrush brush)
                        {
                            System.Windows.Media.Color original = brush.Color;
                            // Darken by 10%
                            System.Windows.Media.Color lightened = System.Windows.Media.Color.FromArgb(
                                original.A,
                                (byte)(original.R * 0.9),
                                (byte)(original.G * 0.9),
                                (byte)(original.B * 0.9)
                            );
                            b.Background = new System.Windows.Media.SolidColorBrush(lightened);
                        }
                    }
                };

                // color is declared inside the loop body, so each button's lambda restores its own
                // starting color rather than the last one in the loop.
                btn.MouseLeave += (s, e) =>
                {
                    if (s is Button b)
                    {
                        // Restore original color from stored variable
                        b.Background = new System.Windows.Media.SolidColorBrush(
                            (Color)ColorConverter.ConvertFromString(color)
                        );
                    }
                };

                // The foreach variable is scoped to each iteration, so every button opens the item
                // window for its own category Id; ShowDialog blocks until that window closes.
                btn.Click += (s, e) =>
                {
                    // Get the FastMenu items for this category and pass to FastMenuItems window
                    var fastMenuItemsWindow = new FastMenuItems(fastMenu.Id, _viewModel);
                    fastMenuItemsWindow.ShowDialog();
                };

                FastMenuPanel.Children.Add(btn);
            }
        }

        /// <summary>
        /// Picks an icon by substring tests in a fixed order, and the first test that matches wins.
        /// A name matching none of them gets the same default box icon as the explicit catch-all
        /// test.
        /// </summary>
        private string GetCategoryIcon(string categoryName)
        {
            // Map category names to emojis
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
            return "📦"; // Default icon
        }

        /// <summary>
        /// Loaded handler for new invoices. Focus and the clock start only after LoadAsync
        /// completes, and this repeats each time the control is loaded again.
        /// </summary>
        private async void FirstTabView_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            FocusCmb();
            InitializeTimeTimer();
        }

        /// <summary>
        /// The display is filled at once by UpdateTime rather than left blank until the first tick
        /// a second later.
        /// </summary>
        private void InitializeTimeTimer()
        {
            _timeTimer = new System.Windows.Threading.DispatcherTimer
            {
                Interval = TimeSpan.FromSeconds(1)
            };
            _timeTimer.Tick += TimeTimer_Tick;
            _timeTimer.Start();
            UpdateTime();
        }

        private void TimeTimer_Tick(object? sender, EventArgs e)
        {
            UpdateTime();
        }

        /// <summary>
        /// Uses the 12-hour hh:mm format plus a localized AM/PM word chosen by Hour &gt;= 12. At
        /// 14:05 this shows "02:05" with the PM text; at 00:30 it shows "12:30" with the AM text.
        /// </summary>
        private void UpdateTime()
        {
            if (TimeDisplay != null)
            {
                DateTime now = DateTime.Now;
                string time = now.ToString("hh:mm");
                string period = now.Hour >= 12 ? TranslationSource.Instance["TimePeriodPm"] : TranslationSource.Instance["TimePeriodAm"];
                TimeDisplay.Text = $"{time} {period}";
            }
        }

        /// <summary>
        /// Opens the full fast-menu browser modally on the same view model.
        /// </summary>
        private void BtnFastMenu_Click(object sender, RoutedEventArgs e)
        {
            var fastMenuIndex = new FastMenus.FastMenuExtendIndex(_viewModel);
            fastMenuIndex.ShowDialog();
        }
        /// <summary>
        /// Lets a host reload the view model's data without going through the Loaded event.
        /// </summary>
        public async Task LoadAsync()
        {
            await _viewModel.LoadAsync();
        }

        #endregion

        #region Event

        /// <summary>
        /// After a line is removed or an invoice is created, focus goes back to the item box for
        /// the next scan.
        /// </summary>
        private void _viewModel_RemoveSalesDetailRowComplete()
        {
            FocusCmb();
        }

        private void _viewModel_CreateInvoiceComplete()
        {
            FocusCmb();
        }

        private void _viewModel_SelectAndFoucsItemCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }

        /// <summary>
        /// Enter with a non-blank barcode triggers a lookup. Handled is set before the await so the
        /// Enter key does not travel on to other handlers.
        /// </summary>
        private async void CmbProduct_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.ItemBarcode))
            {
                e.Handled = true;
                bool resutl = await _viewModel.GetItemByBarCodeAsync();

                // On a failed lookup the message is shown. The name box gets focus only when the
                // barcode combo is hidden, because in that mode the name box is where entry
                // continues.
                if (resutl == false)
                {
                    _services.DisplayMessage(Messages.ItemNotFoundOrNotExistInInventory);

                    if (!_viewModel.CmbBarcodeVisibility)
                    {
                        TxtItemName.Focus();
                        TxtItemName.SelectAll();
                    }
                }
                else
                {
                    // A successful lookup leaves the found line in SelectedSalesDetail, and that
                    // line is then added to the invoice.
                    await _viewModel.AddSalesDetailRowAsync(_viewModel.SelectedSalesDetail);
                }
            }
        }

        #endregion

        #region Method

        /// <summary>
        /// Focuses the item-name box and selects all its text, so the next scan or typed search
        /// replaces the old entry.
        /// </summary>
        private void FocusCmb()
        {
            TxtItemName.Focus();
            TxtItemName.SelectAll();
        }

        /// <summary>
        /// Exposes the item box, invoice grid and fast-menu panel through the IWindow contract; the
        /// explicit interface member below only forwards here.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>()
            {
                TxtItemName,
                InvoiceItemGrid,
                FastMenuPanel
            };
        }

        List<object> ERP.Wpf.IxdaLorApp.IWindow.GetControles()
        {
            return GetControles();
        }

        #endregion

        #region MyRegion

        /// <summary>
        /// Opens the payment-method dialog modally on the shared view model.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var payment = new PaymentMethodWindow(_viewModel);
            payment.ShowDialog();
        }

        /// <summary>
        /// The price dialog opens only when an invoice line is selected; focus returns to the item
        /// box in both cases.
        /// </summary>
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                var price = new TouchPriceView(_viewModel);
                price.ShowDialog();
            }
            FocusCmb();
        }

        /// <summary>
        /// Switches the measure unit of the selected line, and does nothing when no line is
        /// selected.
        /// </summary>
        private void Button_Click_2(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null)
            {
                _viewModel.ChangeSelectedSalesDetailMeasureUnite();
            }
            FocusCmb();
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            var discount = new TouchDiscountView(_viewModel);
            discount.ShowDialog();
            FocusCmb();
        }

        /// <summary>
        /// StrNewQuentity holds the digits typed on the touch keypad, and "0" means nothing
        /// entered. It is reset to "0" only when OnNewQuantityChange reports success, so a rejected
        /// quantity stays on screen.
        /// </summary>
        private async void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedSalesDetail != null && _viewModel.StrNewQuentity != "0")
            {
                _viewModel.NewQuantity = NumericScreenHelper.ConvertToDecimal(_viewModel.StrNewQuentity);
                if (await _viewModel.OnNewQuantityChange())
                    _viewModel.StrNewQuentity = "0";
            }
            FocusCmb();
        }

        /// <summary>
        /// These three buttons open the secondary invoice windows registered under the names
        /// Invoice1, Invoice2 and Invoice3.
        /// </summary>
        private void Button_Click_8(object sender, RoutedEventArgs e)
        {
            Helpers.TouchInvoiceHelper.TouchInvoiceHelper.ShowSecondInvoiceWindowByName("Invoice1");
        }

        private void Button_Click_5(object sender, RoutedEventArgs e)
        {
            Helpers.TouchInvoiceHelper.TouchInvoiceHelper.ShowSecondInvoiceWindowByName("Invoice2");
        }

        private void Button_Click_6(object sender, RoutedEventArgs e)
        {
            Helpers.TouchInvoiceHelper.TouchInvoiceHelper.ShowSecondInvoiceWindowByName("Invoice3");
        }

        private void Button_Click_7(object sender, RoutedEventArgs e)
        {
            FocusCmb();
        }

        #endregion

        #region Parcode and name

        /// <summary>
        /// Up and Down move the highlighted search result while the caret stays in the name box,
        /// and nothing happens when the result list is empty. Handled is not set, so the TextBox
        /// still receives the key.
        /// </summary>
        private async void TxtItemName_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (_viewModel.ItemRows.Count == 0) return;
            if (e.Key == Key.Up)
            {
                _viewModel.ChangeSelectedItem(true);
            }
            else if (e.Key == Key.Down)
            {
                _viewModel.ChangeSelectedItem(false);
            }
            // Places the caret at the end of the text with no selection, so the next typed
            // character extends the search instead of replacing it.
            if (e.Key == Key.Down || e.Key == Key.Up)
                TxtItemName.Select(TxtItemName.Text.Length, 0);
        }

        /// <summary>
        /// Only Enter on a text of digits counts as a barcode: "4005" goes on, "40a5" is ignored
        /// here. char.IsDigit also accepts other Unicode decimal digits.
        /// </summary>
        private async void TxtItemName_KeyDown(object sender, KeyEventArgs e)
        {

            if (e.Key == Key.Enter && !string.IsNullOrWhiteSpace(_viewModel.SearchItemName)
            && _viewModel.SearchItemName.All(char.IsDigit))
            {
                // Waiting for the running search first makes sure ItemRows reflects the full text
                // just typed before it is counted.
                e.Handled = true;
                
                // Wait for any ongoing search to complete first
                await _viewModel.WaitForCurrentSearchAsync();
                
                // Check if only one item matches the search criteria
                if (_viewModel.ItemRows.Count == 1)
                {
                    // If only one match, select it directly
                    _viewModel.SelectedItem = _viewModel.ItemRows.First();
                    // With exactly one search result that item is chosen directly, and the barcode
                    // lookup is skipped.
                    await _viewModel.OnSelectedItemChange();
                    return;
                }
                
                // Otherwise, proceed with the existing barcode lookup logic
                bool resutl = await _viewModel.GetItemByBarCodeAsync();

                // In this handler the focus is restored only when the barcode combo is visible,
                // the opposite condition to CmbProduct_KeyDown.
                if (resutl == false)
                {
                    _services.DisplayMessage(Messages.ItemNotFoundOrNotExistInInventory);
                    if (_viewModel.CmbBarcodeVisibility)
                    {
                        TxtItemName.SelectAll();
                        TxtItemName.Focus();
                    }
                }
            }
        }
        #endregion

        #region Item
        /// <summary>
        /// Double-clicking a search row commits the highlighted item to the invoice through the
        /// view model, then refocuses the item box.
        /// </summary>
        private async void DataGridRow_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            await _viewModel.OnSelectedItemChange();
            FocusCmb();
        }

        #endregion

        #region Paid

        /// <summary>
        /// Opens the paid-amount keypad dialog; focus returns to the item box after it closes.
        /// </summary>
        private void Button_Click_9(object sender, RoutedEventArgs e)
        {
            TouchPaidValueView payment = new TouchPaidValueView(_viewModel);
            payment.ShowDialog();
            FocusCmb();
        }

        #endregion

        #region Buttons

        private void Button_Click_10(object sender, RoutedEventArgs e)
        {
            // The helper supplies the content control and title for the recovered-sales view; its
            // first tuple element is not used here.
            var (_, uc, titleText) = OpenViewHelper.GetAppropriateRecoveredSaleView();
            var window = new Window
            {
                Title = titleText,
                Content = uc,
                Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                Background = _services.GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized
            };
            window.ShowDialog();
        }
        /// <summary>
        /// Opens the sales invoice list in its own maximized modal window.
        /// </summary>
        private void Button_Click_11(object sender, RoutedEventArgs e)
        {
            var window = new Window
            {
                Title = TranslationSource.Instance["SalesWindowTitle"],
                Content = new SalesInvoicesIndex(),
                Icon = ImageExtentsion.GetImageSource("logo_1.png"),
                Background = _services.GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized
            };
            window.ShowDialog();
        }

        /// <summary>
        /// Opens the quick customer form; a created customer reaches this view only through
        /// OnSuccessCreate while the dialog is open.
        /// </summary>
        private void BtnAddShortCustomer_Click(object sender, RoutedEventArgs e)
        {
            var customerView = new CustomerShortFormView();
            customerView.OnSuccessCreate += ShortCreateCustomer_OnSuccessCreate;
            customerView.ShowDialog();
            FocusCmb();
        }

        /// <summary>
        /// The new customer is added to the account list before it is selected, so the selection
        /// refers to an entry that the list already holds.
        /// </summary>
        private void ShortCreateCustomer_OnSuccessCreate(object? sender, SuccessCreateEventArgs e)
        {
            _viewModel.TargetAccounts.Add(e.Customer);
            _viewModel.SelectedTargetAccount = e.Customer;
        }

        /// <summary>
        /// Focuses the item box before opening the on-screen keyboard, then queues one more focus
        /// at Background priority. That second focus runs after the dispatcher has handled pending
        /// input and rendering, so the box ends up focused.
        /// </summary>
        private void BtnKeyboard_Click(object sender, RoutedEventArgs e)
        {
            FocusCmb();
            _services.DisplayWindowsKeyboard();

            Dispatcher.BeginInvoke(new Action(() =>
            {
                FocusCmb();
            }), System.Windows.Threading.DispatcherPriority.Background);
        }

        /// <summary>
        /// Clicking a grid row would otherwise leave focus on the grid, so it is sent back to the
        /// item box.
        /// </summary>
        private void DataGridRow_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            FocusCmb();
        }

        #endregion

        #region Tab Navigation Methods

        /// <summary>
        /// Previous, next and new-invoice navigation all need a FirstTouch host window. Without
        /// one, previous and next only show a message, and any exception is shown in a localized
        /// format.
        /// </summary>
        private void Button_PreviousInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Find the hosting window in the visual tree
                var parentWindow = FindParentWindow(this);
                if (parentWindow is FirstTouch touchWindow)
                {
                    // Directly call the window's NavigateToPreviousTab method
                    touchWindow.NavigateToPreviousTab();
                }
                else
                {
                    _services.DisplayMessage(TranslationSource.Instance["CannotNavigateSingleTab"]);
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["TouchNavigatePreviousTabErrorFormat"], ex.Message));
            }
            FocusCmb();
        }

        /// <summary>
        /// Same pattern as Button_PreviousInvoice_Click, moving to the following tab of the host
        /// window.
        /// </summary>
        private void Button_NextInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Find the hosting window in the visual tree
                var parentWindow = FindParentWindow(this);
                if (parentWindow is FirstTouch touchWindow)
                {
                    // Directly call the window's NavigateToNextTab method
                    touchWindow.NavigateToNextTab();
                }
                else
                {
                    _services.DisplayMessage(TranslationSource.Instance["CannotNavigateSingleTab"]);
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["TouchNavigateNextTabErrorFormat"], ex.Message));
            }
            FocusCmb();
        }

        /// <summary>
        /// Without a FirstTouch host, a new invoice tab is opened through TabHost with a fresh
        /// FirstTabView as a fallback.
        /// </summary>
        private void Button_NewInvoice_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Find the hosting window in the visual tree
                var parentWindow = FindParentWindow(this);
                if (parentWindow is FirstTouch touchWindow)
                {
                    // Directly call the window's RequestNewTab method
                    touchWindow.RequestNewTab();
                }
                else
                {
                    // Fallback: create new tab using TabHost directly
                    TabHost.Open("SalesInvoicesForm", new FirstTabView(), TranslationSource.Instance["SalesInvoiceTabTitle"], true);
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["TouchNewInvoiceRequestErrorFormat"], ex.Message));
            }
            FocusCmb();
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time until it reaches a Window. It returns null
        /// when the root is reached first, so callers test the result before using it.
        /// </summary>
        private Window FindParentWindow(DependencyObject child)
        {
            var parent = VisualTreeHelper.GetParent(child);
            if (parent == null) return null!;

            if (parent is Window window)
                return window;

            return FindParentWindow(parent);
        }

        /// <summary>
        /// Updates the invoice number display directly from the current state
        /// </summary>
        public void UpdateNavigationButtonsDirect()
        {
            // Shows the selected tab's 1-based position: with three tabs and the second selected
            // it shows "2". It shows "1" for a single tab, for no host window and on any
            // exception.
            try
            {
                var parentWindow = FindParentWindow(this);
                if (parentWindow is FirstTouch touchWindow)
                {
                    var viewModel = touchWindow._viewModel;
                    var currentTabs = viewModel.Tabs.ToList();
                    var currentSelectedTab = viewModel.SelectedTab;

                    if (currentSelectedTab != null && currentTabs.Count > 1)
                    {
                        var selectedIndex = currentTabs.IndexOf(currentSelectedTab);
                        
                        // Update the invoice number display
                        var currentInvoiceNumberTextBlock = GetCurrentInvoiceNumber();
                        if (currentInvoiceNumberTextBlock != null)
                        {
                            currentInvoiceNumberTextBlock.Text = (selectedIndex + 1).ToString();
                        }
                    }
                    else
                    {
                        // Default values when only one tab or no tabs
                        var currentInvoiceNumberTextBlock = GetCurrentInvoiceNumber();
                        if (currentInvoiceNumberTextBlock != null)
                        {
                            currentInvoiceNumberTextBlock.Text = "1";
                        }
                    }
                }
                else
                {
                    // Default values when not in TouchWindow
                    var currentInvoiceNumberTextBlock = GetCurrentInvoiceNumber();
                    if (currentInvoiceNumberTextBlock != null)
                    {
                        currentInvoiceNumberTextBlock.Text = "1";
                    }
                }
            }
            catch (Exception)
            {
                // Default values in case of error
                var currentInvoiceNumberTextBlock = GetCurrentInvoiceNumber();
                if (currentInvoiceNumberTextBlock != null)
                {
                    currentInvoiceNumberTextBlock.Text = "1";
                }
            }
        }

        /// <summary>
        /// Looks the TextBlock up by its XAML name, and returns null when the name is missing or
        /// belongs to another element type.
        /// </summary>
        private TextBlock? GetCurrentInvoiceNumber()
        {
            return FindName("CurrentInvoiceNumber") as TextBlock;
        }

        /// <summary>
        /// Closes the hosting window only after the user confirms with Yes. Window.GetWindow is the
        /// fallback when the visual-tree walk finds no Window.
        /// </summary>
        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (MessageBox.Show(TranslationSource.Instance["ConfirmLogout"],
                                   TranslationSource.Instance["ConfirmLogoutTitle"],
                                   MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    var parentWindow = FindParentWindow(this);
                    if (parentWindow != null)
                    {
                        parentWindow.Close();
                    }
                    else
                    {
                        // Fallback: close the current window
                        var currentWindow = Window.GetWindow(this);
                        if (currentWindow != null)
                        {
                            currentWindow.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                _services.DisplayMessage(string.Format(TranslationSource.Instance["TouchLogoutErrorFormat"], ex.Message));
            }
        }
        #endregion


        /// <summary>
        /// Replaces the invoice lines with the given rows and sets both totals to the sum of their
        /// NetValue. For rows of 10 and 15.5, NetValue and TotalValue both become 25.5.
        /// </summary>
        private void InitialSalesItems(List<InputDetailGridRow> items)
        {
            _viewModel.SalesDetailRows = new ObservableCollection<InputDetailGridRow>(items);
            _viewModel.NetValue = _viewModel.SalesDetailRows.Sum(r => r.NetValue);
            _viewModel.TotalValue = _viewModel.NetValue;
        }

        #region Focus Highlight Handlers
        /// <summary>
        /// The focus handlers below share one scheme: a green 2-pixel border while the field has
        /// focus and a gray 1-pixel border after it loses focus. The named colors after ?? apply
        /// only if the conversion returns null.
        /// </summary>
        private void AutoCompleter_GotFocus(object? sender, RoutedEventArgs e)
        {
            if (CustomerComboBorder != null)
            {
                CustomerComboBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color?)ColorConverter.ConvertFromString("#4CAF50") ?? System.Windows.Media.Colors.Green);
                CustomerComboBorder.BorderThickness = new Thickness(2);
            }
        }

        private void AutoCompleter_LostFocus(object? sender, RoutedEventArgs e)
        {
            if (CustomerComboBorder != null)
            {
                CustomerComboBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color?)ColorConverter.ConvertFromString("#BDBDBD") ?? System.Windows.Media.Colors.Gray);
                CustomerComboBorder.BorderThickness = new Thickness(1);
            }
        }

        private void TxtItemName_GotFocus(object? sender, RoutedEventArgs e)
        {
            if (SearchItemBorder != null)
            {
                SearchItemBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color?)ColorConverter.ConvertFromString("#4CAF50") ?? System.Windows.Media.Colors.Green);
                SearchItemBorder.BorderThickness = new Thickness(2);
            }
        }

        private void TxtItemName_LostFocus(object? sender, RoutedEventArgs e)
        {
            if (SearchItemBorder != null)
            {
                SearchItemBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color?)ColorConverter.ConvertFromString("#BDBDBD") ?? System.Windows.Media.Colors.Gray);
                SearchItemBorder.BorderThickness = new Thickness(1);
            }
        }

        private void TxtPaid_GotFocus(object? sender, RoutedEventArgs e)
        {
            if (PaidValueBorder != null)
            {
                PaidValueBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color?)ColorConverter.ConvertFromString("#4CAF50") ?? System.Windows.Media.Colors.Green);
                PaidValueBorder.BorderThickness = new Thickness(2);
            }
        }

        private void TxtPaid_LostFocus(object? sender, RoutedEventArgs e)
        {
            if (PaidValueBorder != null)
            {
                PaidValueBorder.BorderBrush = new System.Windows.Media.SolidColorBrush((System.Windows.Media.Color?)ColorConverter.ConvertFromString("#BDBDBD") ?? System.Windows.Media.Colors.Gray);
                PaidValueBorder.BorderThickness = new Thickness(1);
            }
        }
        #endregion
    }
}

/*
 * Shows the payment accounts of one of four invoice view models as a column of buttons, and also
 * lets the user open the multi payment window instead. Each constructor stores one view model,
 * makes it the DataContext and subscribes to its PaymentMethodLoaded and CreateInvoiceComplete
 * events. It also starts GetPaymentMethodsOnlyAsync when the window loads. When loading finishes,
 * the matching PaymentMethodLoaded handler rebuilds PaymentMethodPanel with one button per
 * account. Each button runs that view model's PaymentMethodCommand with the account key and is
 * enabled through its CanExcute property. The window closes when the view model reports that the
 * invoice was created.
 */
using System.Windows;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;
using System.Windows.Data;
using System.Windows.Controls;
namespace IxdaLor.ERP.Wpf.View.SalesInvoices
{
    /// <summary>
    /// Interaction logic for PaymentMethodWindow.xaml
    /// </summary>
    public partial class PaymentMethodWindow : Window
    {
        /// <summary>
        /// Each instance sets only one of these four fields, in whichever constructor ran; the
        /// other three stay null.
        /// </summary>
        private readonly FormViewModel _viewModel;
        private readonly ViewModel.TouchSalesInvoice.FormViewModel _tochSalesViewModel;
        private readonly ViewModel.TouchSalesInvoice.SecondFormViewModel _tochSecondSalesViewModel;
        private readonly SecondFormViewModel _secondViewModel;

        /// <summary>
        /// Both events are subscribed during construction, before Loaded can fire, so the async
        /// load cannot raise PaymentMethodLoaded before a handler is attached.
        /// </summary>
        public PaymentMethodWindow(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            _viewModel.PaymentMethodLoaded += _viewModel_PaymentMethodLoaded;
            Loaded += async (s, e) => await _viewModel.GetPaymentMethodsOnlyAsync();
            _viewModel.CreateInvoiceComplete += _viewModel_CreateInvoiceComplete;
            // Every constructor shows the multi payment button, so it is visible whichever view
            // model is used.
            MultiPaymentButton.Visibility = Visibility.Visible;
        }

        private void MultiPaymentButton_Click(object sender, RoutedEventArgs e)
        {
            // Only the field set by the constructor is non-null, so the chain picks the view model
            // this window was built with; the casts give the ?? operands the common
            // IMultiPaymentSource type.
            IMultiPaymentSource source = _viewModel ?? (IMultiPaymentSource)_secondViewModel ?? (IMultiPaymentSource)_tochSalesViewModel ?? _tochSecondSalesViewModel;
            if (source == null) return;
            // ShowDialog blocks until the multi payment window closes, and Owner ties that window
            // to this one.
            var dlg = new MultiPaymentMethodWindow(source) { Owner = this };
            dlg.ShowDialog();
        }

        public PaymentMethodWindow(SecondFormViewModel secondViewModel)
        {
            InitializeComponent();
            _secondViewModel = secondViewModel;
            DataContext = _secondViewModel;
            Loaded += async (s, e) => await _secondViewModel.GetPaymentMethodsOnlyAsync();
            _secondViewModel.PaymentMethodLoaded += _secondViewModel_PaymentMethodLoaded;
            // This reuses the FormViewModel constructor's completion handler, since both only
            // close the window.
            _secondViewModel.CreateInvoiceComplete += _viewModel_CreateInvoiceComplete;
            MultiPaymentButton.Visibility = Visibility.Visible;
        }

        public PaymentMethodWindow(ViewModel.TouchSalesInvoice.FormViewModel tochSalesViewModel)
        {
            InitializeComponent();
            _tochSalesViewModel = tochSalesViewModel;
            DataContext = _tochSalesViewModel;
            Loaded += async (s, e) => await _tochSalesViewModel.GetPaymentMethodsOnlyAsync();
            _tochSalesViewModel.PaymentMethodLoaded += _tochSalesViewModel_PaymentMethodLoaded;
            _tochSalesViewModel.CreateInvoiceComplete += _tochSalesViewModel_CreateInvoiceComplete;
            MultiPaymentButton.Visibility = Visibility.Visible;
        }

        public PaymentMethodWindow(ViewModel.TouchSalesInvoice.SecondFormViewModel tochSalesViewModel)
        {
            InitializeComponent();
            _tochSecondSalesViewModel = tochSalesViewModel;
            DataContext = _tochSecondSalesViewModel;
            Loaded += async (s, e) => await _tochSecondSalesViewModel.GetPaymentMethodsOnlyAsync();
            _tochSecondSalesViewModel.PaymentMethodLoaded += _tochSecondSalesViewModel_PaymentMethodLoaded;
            _tochSecondSalesViewModel.CreateInvoiceComplete += _tochSecondSalesViewModel_CreateInvoiceComplete;
            MultiPaymentButton.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Closes this window once the touch second form view model reports that the invoice was
        /// created.
        /// </summary>
        private void _tochSecondSalesViewModel_CreateInvoiceComplete()
        {
            Close();
        }

        private void _tochSecondSalesViewModel_PaymentMethodLoaded()
        {
            // The panel is cleared first, so a repeated PaymentMethodLoaded replaces the buttons
            // instead of adding a second set.
            PaymentMethodPanel.Children.Clear();

            // Common binding for IsEnabled control
            var enableBinding = new Binding
            {
                Source = _tochSecondSalesViewModel,
                Path = new PropertyPath(nameof(_tochSecondSalesViewModel.CanExcute)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            // One Binding object serves all buttons. Each SetBinding call makes its own binding
            // expression, so every button follows CanExcute on the view model. Each pair's Value
            // becomes the button label, and its Key is the CommandParameter.
            foreach (var item in _tochSecondSalesViewModel.PaymentMethodAccounts)
            {
                var btn = new Button
                {
                    Height = 45,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(0, 4, 0, 4),
                    Content = new TextBlock
                    {
                        Text = item.Value,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 16
                    },
                    Command = _tochSecondSalesViewModel.PaymentMethodCommand,
                    CommandParameter = item.Key
                };
                // Use simple property binding for IsEnabled
                btn.SetBinding(UIElement.IsEnabledProperty, enableBinding);
                PaymentMethodPanel.Children.Add(btn);
            }
        }

        /// <summary>
        /// Closes this window once the touch form view model reports that the invoice was created.
        /// </summary>
        private void _tochSalesViewModel_CreateInvoiceComplete()
        {
            Close();
        }

        private void _tochSalesViewModel_PaymentMethodLoaded()
        {
            // Same rebuild as the handler above, with the buttons driven by the touch form view
            // model's command and CanExcute.
            PaymentMethodPanel.Children.Clear();

            // Common binding for IsEnabled control
            var enableBinding = new Binding
            {
                Source = _tochSalesViewModel,
                Path = new PropertyPath(nameof(_tochSalesViewModel.CanExcute)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            foreach (var item in _tochSalesViewModel.PaymentMethodAccounts)
            {
                var btn = new Button
                {
                    Height = 45,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(0, 4, 0, 4),
                    Content = new TextBlock
                    {
                        Text = item.Value,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 16
                    },
                    Command = _tochSalesViewModel.PaymentMethodCommand,
                    CommandParameter = item.Key
                };
                // Use simple property binding for IsEnabled
                btn.SetBinding(UIElement.IsEnabledProperty, enableBinding);
                PaymentMethodPanel.Children.Add(btn);
            }
        }

        private void _secondViewModel_PaymentMethodLoaded()
        {
            // Same rebuild, with the buttons driven by the second form view model's command and
            // CanExcute.
            PaymentMethodPanel.Children.Clear();

            // Common binding for IsEnabled control
            var enableBinding = new Binding
            {
                Source = _secondViewModel,
                Path = new PropertyPath(nameof(_secondViewModel.CanExcute)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            foreach (var item in _secondViewModel.PaymentMethodAccounts)
            {
                var btn = new Button
                {
                    Height = 45,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(0, 4, 0, 4),
                    Content = new TextBlock
                    {
                        Text = item.Value,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 16
                    },
                    Command = _secondViewModel.PaymentMethodCommand,
                    CommandParameter = item.Key
                };
                // Use simple property binding for IsEnabled
                btn.SetBinding(UIElement.IsEnabledProperty, enableBinding);
                PaymentMethodPanel.Children.Add(btn);
            }
        }

        /// <summary>
        /// Used by both the FormViewModel and SecondFormViewModel constructors.
        /// </summary>
        private void _viewModel_CreateInvoiceComplete()
        {
            Close();
        }

        private void _viewModel_PaymentMethodLoaded()
        {
            // Same rebuild, with the buttons driven by the FormViewModel passed to the first
            // constructor.
            PaymentMethodPanel.Children.Clear();

            // Common binding for IsEnabled control
            var enableBinding = new Binding
            {
                Source = _viewModel,
                Path = new PropertyPath(nameof(_viewModel.CanExcute)),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
            };

            foreach (var item in _viewModel.PaymentMethodAccounts)
            {
                var btn = new Button
                {
                    Height = 45,
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    Margin = new Thickness(0, 4, 0, 4),
                    Content = new TextBlock
                    {
                        Text = item.Value,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 16
                    },
                    Command = _viewModel.PaymentMethodCommand,
                    CommandParameter = item.Key
                };
                // Use simple property binding for IsEnabled
                btn.SetBinding(UIElement.IsEnabledProperty, enableBinding);
                PaymentMethodPanel.Children.Add(btn);
            }
        }

    }
}

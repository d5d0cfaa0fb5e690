/*
 * Shows a window of fast-menu item buttons for a touch sales invoice, working with either of two
 * view model types chosen by the constructor; only the matching field is set and the other stays
 * null. Each constructor subscribes to the view model's loaded and added events before the
 * window's Loaded event starts the fetch by menu id, so the first notification is not missed. When
 * items arrive, the panel is rebuilt with one button per item, each bound to the view model's add
 * command. The window closes once the view model reports an item added.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;

namespace IxdaLor.ERP.Wpf.View.TouchSalesInvoice
{
    public partial class FastMenuItems : Window
    {
        private readonly FormViewModel _viewModel;
        private readonly SecondFormViewModel _secondViewModel;
        private static readonly Thickness ButtonPadding = new Thickness(14);
        private const int ItemButtonSize = 96;
        /// <summary>
        /// Applied on all four sides, and WPF margins do not collapse between neighbours, so two
        /// adjacent 96-unit buttons sit 16 units apart and each takes 112 units of panel space.
        /// </summary>
        private const int ButtonMargin = 8;

        public FastMenuItems(Guid fastMenueId, FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            _viewModel.FastMenuItemsLoaded += _viewModel_FastMenuItemsLoaded;
            _viewModel.FastMenuItemsAdded += _viewModel_FastMenuItemsAdded;

            // The fetch task is discarded rather than awaited, so buttons appear only when the
            // view model raises FastMenuItemsLoaded.
            Loaded += (s, e) => { _ = _viewModel.GetItemsByFastMenuIdAsync(fastMenueId); };
        }

        public FastMenuItems(Guid fastMenueId, SecondFormViewModel secondViewModel)
        {
            InitializeComponent();
            _secondViewModel = secondViewModel;
            DataContext = _secondViewModel;
            _secondViewModel.FastMenuItemsLoaded += _secondViewModel_FastMenuItemsLoaded;
            _secondViewModel.FastMenuItemsAdded += _secondViewModel_FastMenuItemsAdded;

            Loaded += (s, e) => { _ = _secondViewModel.GetItemsByFastMenuIdAsync(fastMenueId); };
        }

        private Style GetItemButtonStyle()
        {
            // TryFindResource yields null when AccentButtonStyle is not found in scope, and the
            // code then falls back to an empty Button style.
            return TryFindResource("AccentButtonStyle") as Style ?? new Style(typeof(Button));
        }

        private void _secondViewModel_FastMenuItemsLoaded()
        {
            // Clearing first means a repeated load replaces the buttons instead of appending
            // duplicates; the style is looked up once per rebuild and shared by every button.
            FastMenuItemsPanel.Children.Clear();
            var style = GetItemButtonStyle();

            foreach (var item in _secondViewModel.FastMenuItems)
            {
                var button = new Button
                {
                    Width = ItemButtonSize,
                    Height = ItemButtonSize,
                    Margin = new Thickness(ButtonMargin),
                    Padding = ButtonPadding,
                    Style = style,
                    Content = new TextBlock
                    {
                        Text = item.Item.Value,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 15,
                        FontWeight = FontWeights.SemiBold
                    },
                    Command = _secondViewModel.AddFastMenuItemToInvoiceCommand,
                    CommandParameter = item
                };
                FastMenuItemsPanel.Children.Add(button);
            }
        }

        private void _secondViewModel_FastMenuItemsAdded() { Close(); }
        private void _viewModel_FastMenuItemsAdded() { Close(); }

        private void _viewModel_FastMenuItemsLoaded()
        {
            FastMenuItemsPanel.Children.Clear();
            var style = GetItemButtonStyle();

            foreach (var item in _viewModel.FastMenuItems)
            {
                var button = new Button
                {
                    Width = ItemButtonSize,
                    Height = ItemButtonSize,
                    Margin = new Thickness(ButtonMargin),
                    Padding = ButtonPadding,
                    Style = style,
                    Content = new TextBlock
                    {
                        Text = item.Item.Value,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 15,
                        FontWeight = FontWeights.SemiBold
                    },
                    Command = _viewModel.AddFastMenuItemToInvoiceCommand,
                    CommandParameter = item
                };
                FastMenuItemsPanel.Children.Add(button);
            }
        }
    }
}

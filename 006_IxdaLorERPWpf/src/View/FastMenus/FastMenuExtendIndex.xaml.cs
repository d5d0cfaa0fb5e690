/*
 * Builds a touch-style menu window in code. After load, one large button per fast menu is added to
 * FastMenuPanel. Clicking one fetches that menu's items and fills FastMenuItemsPanel with smaller
 * buttons bound to the view model's add-to-invoice command. The window works with either
 * FormViewModel or SecondFormViewModel; each constructor stores only its own model and wires only
 * the handlers that use it. When the bound view model raises FastMenuItemsAdded, the window closes
 * itself.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice;
using System;

namespace IxdaLor.ERP.Wpf.View.FastMenus
{
    /// <summary>
    /// Interaction logic for FastMenuExtendIndex.xaml
    /// </summary>
    public partial class FastMenuExtendIndex : Window
    {
        private readonly FormViewModel _viewModel;
        private readonly SecondFormViewModel _secondViewModel;
        /// <summary>
        /// These sizes are in device-independent units: category buttons are 120 square and item
        /// buttons 96 square, each with an 8-unit margin on every side. A category slot therefore
        /// takes 120 + 8 + 8 = 136 units across.
        /// </summary>
        private const int CategoryButtonSize = 120;
        private const int ItemButtonSize = 96;
        private const int ButtonMargin = 8;
        private static readonly Thickness ButtonPadding = new Thickness(14);
        /// <summary>
        /// On this path _secondViewModel stays null, so only handlers that use _viewModel are
        /// attached.
        /// </summary>
        public FastMenuExtendIndex(FormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            this.DataContext = _viewModel;
            _viewModel.FastMenuItemsAdded += _viewModel_FastMenuItemsAdded;
            this.Loaded += FastMenuExtendIndex_Loaded;
        }

        /// <summary>
        /// This mirrors the other constructor for SecondFormViewModel; here _viewModel stays null,
        /// so only the second-model handlers may run.
        /// </summary>
        public FastMenuExtendIndex(SecondFormViewModel secondViewModel)
        {
            InitializeComponent();
            _secondViewModel = secondViewModel;
            this.DataContext = _secondViewModel;
            _secondViewModel.FastMenuItemsAdded += _secondViewModel_FastMenuItemsAdded;
            this.Loaded += FastMenuExtendIndex_SecondLoaded;
        }

        /// <summary>
        /// Falls back to an empty Button style when the named resource is not found, so creating
        /// buttons does not depend on that resource existing.
        /// </summary>
        private Style GetCategoryButtonStyle()
        {
            return TryFindResource("LightGrayButtonStyle") as Style ?? new Style(typeof(Button));
        }

        private Style GetItemButtonStyle()
        {
            return TryFindResource("AccentButtonStyle") as Style ?? new Style(typeof(Button));
        }

        /// <summary>
        /// Reads FastMenus when the window loads and adds one category button for each menu present
        /// at that moment.
        /// </summary>
        private void FastMenuExtendIndex_SecondLoaded(object sender, RoutedEventArgs e)
        {
            var categoryStyle = GetCategoryButtonStyle();
            foreach (var fastMenu in _secondViewModel.FastMenus)
            {
                var btn = new Button
                {
                    Width = CategoryButtonSize,
                    Height = CategoryButtonSize,
                    Margin = new Thickness(ButtonMargin),
                    Padding = ButtonPadding,
                    Style = categoryStyle,
                    Content = new TextBlock
                    {
                        Text = fastMenu.Name,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 16,
                        FontWeight = FontWeights.SemiBold
                    }
                };
                // capture local copy for closure
                var menu = fastMenu;
                // Each button passes its own menu Id, so clicking a category reloads the items
                // panel for that menu only.
                btn.Click += (s, ee) => SecondViewModelGetFastMenuItemsAsync(menu.Id);
                FastMenuPanel.Children.Add(btn);
            }
        }

        /// <summary>
        /// Closes the window as soon as the view model reports that items were added.
        /// </summary>
        private void _secondViewModel_FastMenuItemsAdded()
        {
            this.Close();
        }

        private void _viewModel_FastMenuItemsAdded()
        {
            this.Close();
        }

        private void FastMenuExtendIndex_Loaded(object sender, RoutedEventArgs e)
        {
            var categoryStyle = GetCategoryButtonStyle();
            foreach (var fastMenu in _viewModel.FastMenus)
            {
                var btn = new Button
                {
                    Width = CategoryButtonSize,
                    Height = CategoryButtonSize,
                    Margin = new Thickness(ButtonMargin),
                    Padding = ButtonPadding,
                    Style = categoryStyle,
                    Content = new TextBlock
                    {
                        Text = fastMenu.Name,
                        TextWrapping = TextWrapping.Wrap,
                        TextAlignment = TextAlignment.Center,
                        FontSize = 16,
                        FontWeight = FontWeights.SemiBold
                    }
                };
                var menu = fastMenu;
                btn.Click += (s, ee) => GetFastMenuItemsAsync(menu.Id);
                FastMenuPanel.Children.Add(btn);
            }
        }

        /// <summary>
        /// The fetch is awaited before the panel is touched, so earlier items stay visible until
        /// the new list is ready. Clearing then stops buttons from several categories stacking up.
        /// </summary>
        private async void GetFastMenuItemsAsync(Guid fastMenueId)
        {
            await _viewModel.GetItemsByFastMenuIdAsync(fastMenueId);
            FastMenuItemsPanel.Children.Clear();
            var itemStyle = GetItemButtonStyle();
            foreach (var item in _viewModel.FastMenuItems)
            {
                // Each item button carries its row as CommandParameter, so the shared
                // add-to-invoice command receives the item to add; the label comes from
                // item.Item.Value.
                var btn = new Button
                {
                    Width = ItemButtonSize,
                    Height = ItemButtonSize,
                    Margin = new Thickness(ButtonMargin),
                    Padding = ButtonPadding,
                    Style = itemStyle,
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
                FastMenuItemsPanel.Children.Add(btn);
            }
        }
        /// <summary>
        /// Same steps as GetFastMenuItemsAsync, but against SecondFormViewModel and its own add
        /// command; both paths build identical buttons.
        /// </summary>
        private async void SecondViewModelGetFastMenuItemsAsync(Guid fastMenueId)
        {
            await _secondViewModel.GetItemsByFastMenuIdAsync(fastMenueId);
            FastMenuItemsPanel.Children.Clear();
            var itemStyle = GetItemButtonStyle();
            foreach (var item in _secondViewModel.FastMenuItems)
            {
                var btn = new Button
                {
                    Width = ItemButtonSize,
                    Height = ItemButtonSize,
                    Margin = new Thickness(ButtonMargin),
                    Padding = ButtonPadding,
                    Style = itemStyle,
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
                FastMenuItemsPanel.Children.Add(btn);
            }
        }
    }
}

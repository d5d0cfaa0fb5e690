/*
 * Shows a product's colors and sizes as check boxes so the user can pick one pair and get the
 * matching item back. The constructor sets the given ProductInfoModel as data context and builds
 * both panels at once. Each box's IsChecked is bound two-way to the IsSelected of its color or
 * size entry. Button_Click reads the checked boxes back from ColoresPanel and SizesPanel, requires
 * exactly one in each, and looks up the item whose color and size texts equal the chosen labels. A
 * match is handed out through OnSelectItem and the window closes; any failed check shows a message
 * and leaves the window open.
 */
using MediatR;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.Products;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using static IxdaLor.ERP.Wpf.Helpers.HelperEnum.ReflectionExtensions;
using Colors = System.Windows.Media.Colors;
using Window = System.Windows.Window;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseFirstProductos;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Extentions;

namespace IxdaLor.ERP.Wpf.View.PurchaseInvoices;

public partial class ChooseColorSizeQuantity : System.Windows.Window, IWindow
{
    private FirstFormViewModel _firstFormViewModel;

    public ProductInfoModel ViewModel
    {
        get;
    }

    /// <summary>
    /// Starts with an empty handler, so raising it with no subscribers does nothing; subscribers
    /// receive the Item of the matched ItemWithColorSize entry.
    /// </summary>
    public event EventHandler<KeyValuePair> OnSelectItem = (a, b) => { };

    public ChooseColorSizeQuantity(FirstFormViewModel firstFormViewModel, ProductInfoModel viewModel)
    {

        InitializeComponent();
        _firstFormViewModel = firstFormViewModel;
        ViewModel = viewModel;
        DataContext = viewModel;
        // Runs before the window is shown, so both panels are filled when it appears; ViewModel
        // must be assigned first because the builder reads its Colors and Sizes.
        QuantityInvoiceForm_Loaded();
    }

    /// <summary>
    /// Adds one check box per entry of ViewModel.Colors to ColoresPanel and one per entry of
    /// ViewModel.Sizes to SizesPanel, in list order; an empty list leaves its panel empty, and
    /// nothing clears the panels first, so a second call would add a second set of boxes.
    /// </summary>
    private void QuantityInvoiceForm_Loaded()
    {
        foreach (var color in ViewModel.Colors)
        {
            Color parsedColor = GetColorFromItemColor(color);

            // The TextBlock text is the label Button_Click later compares against item colors, so
            // it has to stay the color's DisplayName.
            var checkBox = new CheckBox
            {
                Height = 80,
                Width = 80,
                Margin = new Thickness(5),
                Content = new TextBlock
                {
                    Text = color.DisplayName(),
                    TextWrapping = TextWrapping.Wrap
                },
                BorderBrush = new SolidColorBrush(Colors.Black),
                BorderThickness = new Thickness(3),
                Tag = new SolidColorBrush(parsedColor),
                Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("CustomCheckBoxStyle1")
            };

            // Ties the box to the color entry's IsSelected both ways, so a selection already set
            // in the model shows as checked and a click writes back to the model.
            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected")
            {
                Source = color,
                Mode = BindingMode.TwoWay
            });

            ColoresPanel.Children.Add(checkBox);
        }
        foreach (var size in ViewModel.Sizes)
        {
            var textBlock = new TextBlock
            {
                Text = size.DisplayName(),
                TextWrapping = TextWrapping.Wrap,
                FontSize = 24,
                FontWeight = FontWeights.Bold,
                VerticalAlignment = VerticalAlignment.Center
            };
            // Carries the size in Tag; the lookup in Button_Click goes by the label only, so text
            // typed here plays no part in choosing the item.
            var textBox = new TextBox
            {
                Width = 50,
                Height = 30,
                Margin = new Thickness(5, 0, 0, 0),
                VerticalAlignment = VerticalAlignment.Center,
                Tag = size,
                Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("TextBoxStyle")
            };

            var stackPanel = new StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal,
                VerticalAlignment = VerticalAlignment.Center
            };

            // The label goes in first so that it is the first TextBlock child Button_Click finds
            // when it reads the size name from this panel.
            stackPanel.Children.Add(textBlock);
            stackPanel.Children.Add(textBox);

            var checkBox = new CheckBox
            {
                Content = stackPanel,
                BorderBrush = new SolidColorBrush(Colors.Black),
                BorderThickness = new Thickness(3),
                Tag = new SolidColorBrush(Color.FromRgb(127, 255, 212)),
                Style = (System.Windows.Style)System.Windows.Application.Current.FindResource("CustomCheckBoxStyle1"),
                VerticalAlignment = VerticalAlignment.Center
            };

            checkBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsSelected")
            {
                Source = size,
                Mode = BindingMode.TwoWay
            });

            SizesPanel.Children.Add(checkBox);
        }

    }

    /// <summary>
    /// Maps each named ItemColor to the WPF color of the same name; None and any value not listed
    /// fall back to Transparent instead of throwing.
    /// </summary>
    private Color GetColorFromItemColor(Core.Models.Enum.Clothes.ItemColor itemColor)
    {
        return itemColor switch
        {
            Core.Models.Enum.Clothes.ItemColor.None => Colors.Transparent,
            Core.Models.Enum.Clothes.ItemColor.Blue => Colors.Blue,
            Core.Models.Enum.Clothes.ItemColor.Green => Colors.Green,
            Core.Models.Enum.Clothes.ItemColor.Red => Colors.Red,
            Core.Models.Enum.Clothes.ItemColor.Yellow => Colors.Yellow,
            Core.Models.Enum.Clothes.ItemColor.Black => Colors.Black,
            Core.Models.Enum.Clothes.ItemColor.White => Colors.White,
            Core.Models.Enum.Clothes.ItemColor.Gray => Colors.Gray,
            Core.Models.Enum.Clothes.ItemColor.Gold => Colors.Gold,
            Core.Models.Enum.Clothes.ItemColor.Orange => Colors.Orange,
            Core.Models.Enum.Clothes.ItemColor.Brown => Colors.Brown,
            _ => Colors.Transparent,
        };
    }

    /// <summary>
    /// Has the signature of a routed event handler but an empty body; the controls are built by the
    /// parameterless overload called from the constructor.
    /// </summary>
    private void QuantityInvoiceForm_Loaded(object sender, System.Windows.RoutedEventArgs e)
    {

    }

    public List<object> GetControles()
    {
        return new List<object>();
    }



    /// <summary>
    /// Checks run in a fixed order: more than one color, more than one size, no color, no size,
    /// then label shape. For example, with two colors checked and no size, the user is only told to
    /// pick one color.
    /// </summary>
    private async void Button_Click(object sender, System.Windows.RoutedEventArgs e)
    {
        var selectedColorBoxes = ColoresPanel.Children.OfType<CheckBox>().Where(cb => cb.IsChecked == true).ToList();
        if (selectedColorBoxes.Count > 1)
        {
            System.Windows.MessageBox.Show(TranslationSource.Instance["PickOneColorOnly"]);
            return;
        }

        var selectedSizeBoxes = SizesPanel.Children.OfType<CheckBox>().Where(cb => cb.IsChecked == true).ToList();
        if (selectedSizeBoxes.Count > 1)
        {
            System.Windows.MessageBox.Show(TranslationSource.Instance["PickOneSizeOnly"]);
            return;
        }

        // At this point each panel has exactly one checked box or none; FirstOrDefault yields null
        // for none.
        var selectedColorBox = ColoresPanel.Children.OfType<CheckBox>().FirstOrDefault(cb => cb.IsChecked == true);
        var selectedSizeBox = SizesPanel.Children.OfType<CheckBox>().FirstOrDefault(cb => cb.IsChecked == true);
        if (selectedColorBox == null)
        {
            System.Windows.MessageBox.Show(TranslationSource.Instance["PickColorFirst"],
                TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        if (selectedSizeBox == null)
        {
            System.Windows.MessageBox.Show(TranslationSource.Instance["PickSizeFirst"],
                TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Color boxes hold a TextBlock directly while size boxes hold a StackPanel, so the size
        // label is looked for both as the content and as the panel's first TextBlock.
        if (selectedColorBox.Content is not TextBlock selectedColorTextBlock)
        {
            System.Windows.MessageBox.Show(TranslationSource.Instance["InvalidChoiceContent"],
                TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }
        var selectedSizeTextBlock = selectedSizeBox.Content as TextBlock
            ?? (selectedSizeBox.Content as StackPanel)?.Children.OfType<TextBlock>().FirstOrDefault();
        if (selectedSizeTextBlock == null)
        {
            System.Windows.MessageBox.Show(TranslationSource.Instance["InvalidChoiceContent"],
                TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        string selectedTextColore = selectedColorTextBlock.Text;
        string selectedTextSize = selectedSizeTextBlock.Text;


        // Matches by text: an entry is chosen when its color's DisplayName equals the color label
        // and its size's ToString equals the size label; if several match, the first in
        // ItemWithColorSize wins.
        var item = ViewModel.ItemWithColorSize.FirstOrDefault(c => c.ItemColor.DisplayName() == selectedTextColore && c.ItemSize.ToString() == selectedTextSize);
        if (item == null)
        {
            System.Windows.MessageBox.Show(TranslationSource.Instance["NoMatchingItem"],
                TranslationSource.Instance["ErrorTitle"], MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Subscribers get the item before the window closes.
        OnSelectItem?.Invoke(this, item.Item);
        Close();
    }
}

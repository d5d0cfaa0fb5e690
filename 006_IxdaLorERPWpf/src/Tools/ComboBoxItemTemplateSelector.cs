/*
 * Lets a combo box show its chosen item with one template and its drop-down rows with another.
 */
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.Tools
{
    public class ComboBoxItemTemplateSelector: DataTemplateSelector
    {
        public DataTemplate SelectedTemplate { get; set; }

        public DataTemplate DropDownTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Drop-down rows sit inside a ComboBoxItem; the closed box's content has none above
            // it.
            if (container.GetVisualParent<ComboBoxItem>() == null)
                return SelectedTemplate;

            return DropDownTemplate;
        }
    }
}

/*
 * Code-behind for a paging toolbar. It pushes typed or picked page sizes through the ComboBox's
 * Text binding and sends typed page numbers to GoToPageAsync when the DataContext is a
 * PaginationState.
 */
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.Controls.Pagination
{
    public partial class PaginationToolbar : UserControl
    {
        public PaginationToolbar()
        {
            InitializeComponent();
        }

        private void PageSizeBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            if (sender is not ComboBox cb) return;
            CommitText(cb);
        }

        private void PageSizeBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (sender is not ComboBox cb) return;
            // Changes that only deselect are ignored. Text is set to the picked item before the
            // push, so the source receives the new value.
            if (e.AddedItems.Count == 0 || e.AddedItems[0] == null) return;
            var picked = e.AddedItems[0].ToString();
            if (cb.Text != picked) cb.Text = picked;
            CommitText(cb);
        }

        private static void CommitText(ComboBox cb)
        {
            // Forces the Text binding to write its source at once; with no binding, nothing
            // happens.
            cb.GetBindingExpression(ComboBox.TextProperty)?.UpdateSource();
        }

        private void PageNumberBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.Enter) return;
            if (sender is not TextBox tb) return;
            if (DataContext is not PaginationState state)
            {
                return;
            }
            // Valid numbers go to GoToPageAsync, which clamps them, and unparsable text is
            // replaced with the current page. Enter is marked handled in both cases, but not when
            // the DataContext is not a PaginationState.
            if (int.TryParse(tb.Text, out var page))
            {
                _ = state.GoToPageAsync(page);
            }
            else
            {
                tb.Text = state.CurrentPage.ToString();
            }
            e.Handled = true;
        }
    }
}

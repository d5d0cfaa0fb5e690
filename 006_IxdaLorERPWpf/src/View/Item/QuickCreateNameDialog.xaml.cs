/*
 * Small modal prompt that asks for a single name, using the title and label passed in.
 */
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Item
{
    public partial class QuickCreateNameDialog : Window
    {
        /// <summary>
        /// Returns the trimmed text, which is null only if Text is null.
        /// </summary>
        public string? EnteredName => TxtName.Text?.Trim();

        public QuickCreateNameDialog(string title, string label)
        {
            InitializeComponent();
            Title = title;
            LblName.Text = label;
            Loaded += (s, e) => TxtName.Focus();
        }

        private void Save_Click(object sender, RoutedEventArgs e)
        {
            // Blank or whitespace-only input leaves the dialog open; setting DialogResult closes
            // it.
            if (string.IsNullOrWhiteSpace(TxtName.Text)) return;
            DialogResult = true;
        }
    }
}

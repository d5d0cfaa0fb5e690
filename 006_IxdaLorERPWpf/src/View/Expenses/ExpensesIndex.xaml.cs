/*
 * Hosts the expenses list as a user control. The control passes itself to its view model, which
 * loads its data asynchronously after the control is loaded.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Expenses;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Expenses
{
    /// <summary>
    /// Interaction logic for ExpensesIndex.xaml
    /// </summary>
    public partial class ExpensesIndex : UserControl, IWindow
    {
        IndexViewModel _viewModel;

        public ExpensesIndex()
        {
            InitializeComponent();

            _viewModel = new IndexViewModel(this);
            this.DataContext = _viewModel;
            this.Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();
            };
        }
        /// <summary>
        /// Exposes only the name text box through IWindow.
        /// </summary>
        public List<object> GetControles() => [this.TxtName];
    }
}

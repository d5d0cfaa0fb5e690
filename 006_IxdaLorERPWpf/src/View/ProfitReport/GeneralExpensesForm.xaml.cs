/*
 * A dialog window that binds to the caller's profit report view model, so its bindings read and
 * write the same state the report screen holds.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ProfitReport;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.ProfitReport
{
    /// <summary>
    /// Interaction logic for GeneralExpensesForm.xaml
    /// </summary>
    public partial class GeneralExpensesForm : Window, IWindow
    {
        private readonly IndexViewModel _viewModel;
        private ERPServices _services;

        public GeneralExpensesForm(IndexViewModel viewModel)
        {
            InitializeComponent();
            this._viewModel = viewModel;
            _services = new ERPServices();
            this.DataContext = _viewModel;
        }

        /// <summary>
        /// Returns an empty list, so this window hands no controls to code that asks for them
        /// through IWindow.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>()
            {
               
            };
        }
    }
}

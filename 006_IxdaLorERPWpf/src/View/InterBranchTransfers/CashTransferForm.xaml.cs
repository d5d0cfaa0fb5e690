/*
 * Binds the cash transfer form to a view model that receives this control, and awaits that view
 * model's load when Loaded fires.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InterBranchTransfers;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.InterBranchTransfers
{
    public partial class CashTransferForm : UserControl, IWindow
    {
        private readonly CashFormViewModel _viewModel;

        public CashTransferForm()
        {
            InitializeComponent();
            _viewModel = new CashFormViewModel(this);
            DataContext = _viewModel;
            // The async lambda awaits LoadAsync inside the event handler.
            Loaded += async (_, _) => await _viewModel.LoadAsync();
        }
        /// <summary>
        /// Returns an empty list, so no controls are exposed.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>();
        }
    }
}

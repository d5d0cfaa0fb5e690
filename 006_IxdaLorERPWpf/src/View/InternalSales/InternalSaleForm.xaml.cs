/*
 * Binds the internal sale form to a form view model that is given this control, and awaits its
 * load on Loaded.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.InternalSales;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.InternalSales
{
    /// <summary>
    /// Interaction logic for InternalSaleForm.xaml
    /// </summary>
    public partial class InternalSaleForm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;

        public InternalSaleForm()
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this);
            DataContext = _viewModel;
            Loaded += async (_, _) => await _viewModel.LoadAsync();
        }

        /// <summary>
        /// Returns a new, empty list, so this form exposes no controls through IWindow.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object> { };
        }
    }
}

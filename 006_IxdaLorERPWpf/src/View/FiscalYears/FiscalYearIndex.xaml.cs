/*
 * Binds the fiscal-year screen to a form view model that is given this control, and starts its
 * load on Loaded.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.FiscalYears;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.FiscalYears
{
    /// <summary>
    /// Interaction logic for FiscalYearIndex.xaml
    /// </summary>
    public partial class FiscalYearIndex : UserControl , IWindow
    {
        private readonly FormViewModel _viewModel;
        public FiscalYearIndex()
        {
            InitializeComponent();
            // Passes this control to the view model; as an IWindow, it exposes GetControles.
            _viewModel = new FormViewModel(this);
            this.DataContext = _viewModel;
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }
        /// <summary>
        /// Returns a new list on each call, containing only TxtCode.
        /// </summary>
        public List<object> GetControles()
        {
            return new List<object>
            {
                TxtCode,
            };
        }
    }
}

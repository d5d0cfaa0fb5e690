/*
 * Treasury list screen: an IndexViewModel, given this control, becomes the DataContext and loads
 * asynchronously once the control is loaded. GetControles exposes only TxtName through IWindow.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Treasury;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Treasury
{
    public partial class TreasuryIndex : System.Windows.Controls.UserControl, IWindow
    {
        private IndexViewModel _viewModel;

        public TreasuryIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            this.DataContext = _viewModel;

            this.Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();

            };
        }
        public List<object> GetControles()
        {
            return
            [
                TxtName,
            ];
        }
    }
}

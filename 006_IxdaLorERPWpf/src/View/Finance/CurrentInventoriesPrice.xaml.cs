/*
 * Binds the current-inventories-price screen to a view model, which starts loading on Loaded
 * without being awaited.
 */
using IxdaLor.ERP.Wpf.ViewModel.CalculateInventoriesPrice;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for CurrentInventoriesPrice.xaml
    /// </summary>
    public partial class CurrentInventoriesPrice : UserControl
    {
        private readonly IndexViewModel _viewModel;
        public CurrentInventoriesPrice()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel();
            DataContext = _viewModel;
            // The load task is discarded, so the handler returns at once and loading carries on in
            // the background.
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {

        }
    }
}

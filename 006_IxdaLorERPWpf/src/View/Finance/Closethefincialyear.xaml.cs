/*
 * Shows the close-financial-year screen and binds it to a view model. That view model starts
 * loading when the control loads, and the returned task is discarded.
 */
using IxdaLor.ERP.Wpf.ViewModel.CloseSystem;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Finance
{
    /// <summary>
    /// Interaction logic for Closethefincialyear.xaml
    /// </summary>
    public partial class Closethefincialyear : UserControl
    {
        private readonly IndexViewModel _indexView;
        public Closethefincialyear()
        {
            InitializeComponent();
            _indexView = new IndexViewModel();
            DataContext = _indexView;
            Loaded += (s, e) => _ = _indexView.LoadAsync();
        }
    }
}

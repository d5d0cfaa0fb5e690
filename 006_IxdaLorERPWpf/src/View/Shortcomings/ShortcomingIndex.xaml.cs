using System.Collections.Generic;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shortcomings;

namespace IxdaLor.ERP.Wpf.View.Shortcomings
{
    /// <summary>
    /// Shortage lists tab: builds a new list of item names and browses the saved lists.
    /// </summary>
    public partial class ShortcomingIndex : UserControl, IWindow
    {
        private readonly IndexViewModel _viewModel;

        public ShortcomingIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }

        public List<object> GetControles()
        {
            return new List<object> { CmbItem };
        }
    }
}

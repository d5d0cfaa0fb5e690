using System.Collections.Generic;
using System.Windows;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Shortcomings;

namespace IxdaLor.ERP.Wpf.View.Shortcomings
{
    /// <summary>
    /// Dialog opened from the sales forms to write a shortage list over the view model they pass.
    /// </summary>
    public partial class ShortcomingForm : Window, IWindow
    {
        private readonly IndexViewModel _viewModel;

        public ShortcomingForm(IndexViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
        }

        public List<object> GetControles()
        {
            return new List<object> { CmbItem };
        }
    }
}

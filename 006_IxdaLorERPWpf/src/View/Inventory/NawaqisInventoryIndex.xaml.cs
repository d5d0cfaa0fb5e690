/*
 * A read-only inventory view that creates its own view model and binds to it. The view model's
 * data is loaded asynchronously once the control has been loaded, so the constructor does not wait
 * for any data.
 */
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using System;
using System.Reflection.Metadata.Ecma335;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Inventory
{
    /// <summary>
    /// Interaction logic for NawaqisInventoryIndex.xaml
    /// </summary>
    public partial class NawaqisInventoryIndex : System.Windows.Controls.UserControl
    {
        #region Properties

        private readonly NawaqisInventoryViewModel _viewModel;

        #endregion Properties

        #region Constructor
        public NawaqisInventoryIndex()
        {
            InitializeComponent();
            _viewModel = new NawaqisInventoryViewModel();
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }
        #endregion Constructor
    }
}

/*
 * A user control for entering inventory details. It creates and owns its form view model and waits
 * for the model to load before focusing the name field. It lists its five input fields through
 * IWindow.
 */
using MahApps.Metro.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Inventory;
using System.Collections.Generic;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.Inventory
{
    /// <summary>
    /// Interaction logic for InventoryForm.xaml
    /// </summary>
    public partial class InventoryForm : System.Windows.Controls.UserControl, IWindow
    {
        #region Properties  
        private readonly FormViewModel _viewModel;
        #endregion Properties


        #region constructor

        public InventoryForm()
        {
            InitializeComponent();
            // The view model gets this view so it can use the controls returned by GetControles.
            _viewModel = new FormViewModel(this);
            DataContext = _viewModel;
            Loaded += InventoryForm_Loaded;
        }

        /// <summary>
        /// Focus is set after the await, so the name field is selected only once loading is done.
        /// </summary>
        private async void InventoryForm_Loaded(object sender, RoutedEventArgs e)
        {
            await _viewModel.LoadAsync();
            TxtName.Focus();
            TxtName.SelectAll();
        }
        #endregion constructor




        #region Methods

        /// <summary>
        /// Returns the input controls in a fixed order: name, place id, area, start date, rent
        /// value.
        /// </summary>
        public List<object> GetControles()
        {
            var controles = new List<object>()
            {
                 this.TxtName,
                 this.TxtPlaseId,
                 this.TxtArea,
                 this.StareDate,
                 this.TxtRentValue
            };

            return controles;
        }
        #endregion Methods
    }
}

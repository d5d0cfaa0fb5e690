/*
 * An item group index screen that creates and owns its view model and loads it once the control
 * has loaded. It lists its name and quantity fields through IWindow. The button opens the group
 * form modally on the same view model, so that form works on the row selected here.
 */
using MahApps.Metro.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemGroups;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IxdaLor.ERP.Wpf.View.ItemGroups
{
    /// <summary>
    /// Interaction logic for ItemGroupIndex.xaml
    /// </summary>
    public partial class ItemGroupIndex : System.Windows.Controls.UserControl, IWindow
    {
        #region Properties
        private readonly IndexViewModel _viewModel;
        private readonly ERPServices _services;

        #endregion Properties

        #region Constructor
        public ItemGroupIndex()
        {
            InitializeComponent();
            _services = new ERPServices();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            Loaded += async (s, e) => await _viewModel.LoadAsync();
        }
        #endregion Constructor

        #region Methods

        /// <summary>
        /// Returns the name and quantity fields in that order.
        /// </summary>
        public List<object> GetControles()
        {
            var controles = new List<object>()
            {
                TxtName,
                TxtQuantity
            };

            return controles;
        }

        /// <summary>
        /// Without a selected group, the form does not open and a message is shown instead.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedRow != null)
            {
                var itemForm = new ItemGroupForm(_viewModel);
                itemForm.ShowDialog();
            }
            else
            {
                _services.DisplayMessage(Messages.SelectItemGroup);
            }
        }
        #endregion Methods
    }
}

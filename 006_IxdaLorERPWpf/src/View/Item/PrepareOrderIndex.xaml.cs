/*
 * Shows the prepare-order list through an IndexViewModel bound as DataContext and starts loading
 * it when the control is loaded. The print button opens a report window over the same view model
 * when there are rows, and otherwise shows a no-data message.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.PrepareOrders;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for PrepareOrderIndex.xaml
    /// </summary>
    public partial class PrepareOrderIndex : UserControl, IWindow
    {
        private ERPServices _service;
        private IndexViewModel _viewModel;
        public PrepareOrderIndex()
        {
            InitializeComponent();


            _viewModel = new IndexViewModel(this);
            _service = new ERPServices();

            DataContext = _viewModel;
            
            Loaded += (s, e) =>
            {
                // The load task is started but not awaited, so the handler returns before the rows
                // arrive.
                _viewModel.LoadAsync().GetAwaiter();
            };

        }
        public List<object> GetControles()
        {
            return new List<object>(); ;
        }

        /// <summary>
        /// With at least one row, opens PrepareOrderReport without blocking and passes it this view
        /// model; otherwise shows NoDataForPrint.
        /// </summary>
        private void Button_Click_4(object sender, RoutedEventArgs e)
        {
            if (_viewModel.PrepareOrderGridRows.Count() > 0)
            {
                Window prepareOrder = new PrepareOrderReport(_viewModel);
                prepareOrder.Show();
                return;
            }
            _service.DisplayMessage(Core.Resources.Messages.NoDataForPrint);
        }
    }
}

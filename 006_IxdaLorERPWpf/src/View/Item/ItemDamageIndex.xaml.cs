/*
 * Lists item damage records and opens a report for the selected one, or shows the select-damage
 * message when nothing is selected.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Item.Report;
using IxdaLor.ERP.Wpf.ViewModel.ItemDamages;
namespace IxdaLor.ERP.Wpf.View.Item
{
    /// <summary>
    /// Interaction logic for ItemDamageIndex.xaml
    /// </summary>
    public partial class ItemDamageIndex : UserControl, IWindow
    {
        IndexViewModel _viewModel;
        ERPServices _service;

        public ItemDamageIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            _service = new ERPServices();
            // Unlike the other index views, this one loads by executing the view model's search
            // command with a null parameter on every Loaded event.
            Loaded += (s, e) => _viewModel.SearchCommand.Execute(null);
        }

        public List<object> GetControles()
        {
            return new List<object>();
        }
        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            if (_viewModel.ItemDamageSelectedRow != null)
            {
                // The report is given the whole view model. Show returns at once, so both windows
                // stay usable.
                ItemDamageReport dd = new ItemDamageReport(_viewModel);
                dd.Show();
            }
            else
            {
                _service.DisplayMessage(Messages.SelectItemDamage);
            }
        }
    }
}

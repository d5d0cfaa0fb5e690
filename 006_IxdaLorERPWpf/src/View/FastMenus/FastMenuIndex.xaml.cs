/*
 * Lists fast menus in a user control whose view model loads after the control is loaded. The
 * button opens FastMenuForm as a modal dialog over the same view model, or shows a message when no
 * menu is selected.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.FastMenus;
using System.Collections.Generic;
using System.Windows;

namespace IxdaLor.ERP.Wpf.View.FastMenus
{
    /// <summary>
    /// Interaction logic for FastMenuIndex.xaml
    /// </summary>
    public partial class FastMenuIndex : UserControl, IWindow
    {
        private IndexViewModel _viewModel;
        private ERPServices _services;
        public FastMenuIndex()
        {
            InitializeComponent();
            _services = new ();
            _viewModel = new IndexViewModel(this);
            this.DataContext = _viewModel;

            this.Loaded += async (s, e) =>
            {
                await _viewModel.LoadAsync();
            };
        }
        public List<object> GetControles() => [this.TxtName];

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_viewModel.SelectedRow != null)
            {
                // Passing this view model rather than a new one means the form works on the
                // selected row, and anything it changes is seen here after ShowDialog returns.
                var window = new FastMenuForm(_viewModel);
                window.ShowDialog();
            }
            else
                _services.DisplayMessage(Messages.SelectFastMenu);
        }
    }
}

/*
 * Code-behind for a locker index view that creates an IndexViewModel with itself as the IWindow
 * and sets it as the data context. It starts the view model's load on every Loaded event.
 * GetControles hands back the TxtName box.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Lockers;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace IxdaLor.ERP.Wpf.View.Lockers
{
    /// <summary>
    /// Lógica de interacción para LockerIndex.xaml
    /// </summary>
    public partial class LockerIndex : UserControl, IWindow
    {
        private IndexViewModel _viewModel;

        public LockerIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            // The load task is started but not awaited, so the handler returns at once while the
            // view model fills in.
            Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
        }

        public List<object> GetControles()
        {
            List<object> controles = new List<object>
            {
                TxtName
            };
            return controles;
        }

    }
}

/*
 * User control for adding or editing a supplier. FormViewModel loads and saves the data, and this
 * control closes its host once SuccessSave is raised.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Supplier;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.Supplier
{
    public partial class SupplierForm : UserControl, IWindow
    {
        private readonly FormViewModel _viewModel;

        /// <summary>
        /// SupplierIndex uses this overload for Add, which passes Guid.Empty on; Edit passes the
        /// selected supplier's Id.
        /// </summary>
        public SupplierForm() : this(Guid.Empty)
        {
        }
        public SupplierForm(Guid editId)
        {
            InitializeComponent();
            _viewModel = new FormViewModel(this, editId);
            _viewModel.SuccessSave += OnSuccessSave;

            this.DataContext = _viewModel;

            // Two Loaded handlers. The async one yields at its first await, so focus can move to
            // TxtName before loading has finished.
            this.Loaded += async (s, e) => await _viewModel.LoadAsync();

            this.Loaded += (s, e) =>
            {
                TxtName.Focus();
            };
        }
        private void OnSuccessSave()
        {
            // Asks TabHost to close whatever host it links to this control.
            Helpers.Tabs.TabHost.CloseHost(this);
        }
        /// <summary>
        /// IWindow member; the collection expression builds a List&lt;object&gt; holding the eight
        /// input text boxes.
        /// </summary>
        public List<object> GetControles()
        {
            return [TxtNumber, TxtName, TxtEnglishName, TxtOwnarName,
                TxtEmail,TxtPhoneNumber,TxtSecondPhoneNumber,TxtNote];
        }
    }
}

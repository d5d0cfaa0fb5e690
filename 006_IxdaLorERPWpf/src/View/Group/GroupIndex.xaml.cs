/*
 * Binds the group screen to a view model that receives this control as an IWindow, and starts the
 * view model's load on Loaded.
 */
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Group;

namespace IxdaLor.ERP.Wpf.View.Group
{
    /// <summary>
    /// Interaction logic for GroupIndex.xaml
    /// </summary>
    public partial class GroupIndex : UserControl , IWindow
    {
        IndexViewModel _viewModel;
        public GroupIndex()
        {
            InitializeComponent();
            _viewModel = new IndexViewModel(this);
            DataContext = _viewModel;
            Loaded += (s, e) => _ = _viewModel.LoadAsync();
        }

        /// <summary>
        /// The collection expression builds a new List&lt;object&gt; on each call, holding only
        /// TxtName.
        /// </summary>
        public List<object> GetControles()
        {
            return
                [
                    TxtName, 
                ];
        }
    }
}

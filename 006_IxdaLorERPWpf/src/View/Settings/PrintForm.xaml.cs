/*
 * Printing settings tab. Unlike the other panels, it resolves its IndexViewModel from the
 * application's service provider. The registration's lifetime therefore decides whether instances
 * are shared, and construction throws if none is registered. LoadAsync starts on Loaded without
 * being awaited.
 */
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.ViewModel.Settings.Printing;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    /// <summary>Settings tab: printing, company details and the general options (Printing view model).</summary>
    public partial class PrintForm : UserControl
    {
        private readonly IndexViewModel _viewModel;

        public PrintForm()
        {
            InitializeComponent();
            _viewModel = ServiceProviderHelper.ServiceProvider.GetRequiredService<IndexViewModel>();
            DataContext = _viewModel;
            Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }
    }
}

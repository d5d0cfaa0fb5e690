/*
 * Backup and restore panel that resolves the Connect helper from the application service provider
 * and hands it, together with this control as an IWindow, to its view model. It then starts
 * loading when Loaded fires.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.ViewModel.BackupRestore;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    public partial class BackupForm : UserControl, IxdaLorApp.IWindow
    {
        private readonly FormViewModel _viewModel;

        public BackupForm()
        {
            InitializeComponent();

            // GetRequiredService throws if Connect is not registered, so the panel cannot be
            // constructed without it.
            var jalnolixConnect = ServiceProviderHelper.ServiceProvider
                .GetRequiredService<Helpers.ImportJalnolix.Connect>();
            _viewModel = new FormViewModel(this, jalnolixConnect);
            DataContext = _viewModel;

            // The task is discarded, so the handler returns immediately while loading continues.
            Loaded += (s, e) => { _ = _viewModel.LoadAsync(); };
        }

        /// <summary>Интерфейст шаардлагатай — хоосон жагсаалт буцаана.</summary>
        public List<object> GetControles() => new();
    }
}

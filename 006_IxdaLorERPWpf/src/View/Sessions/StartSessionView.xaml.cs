/*
 * Window for starting a session from an initial value, using either a view model it creates or one
 * passed in. The initial-value box is focused and selected on load, Enter asks the view model to
 * start the session, and the close button dismisses the window.
 */
using IxdaLor.ERP.Wpf.ViewModel.Sessions;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace IxdaLor.ERP.Wpf.View.Sessions
{
    /// <summary>
    /// Interaction logic for StartSessionView.xaml
    /// </summary>
    public partial class StartSessionView : Window
    {
        private readonly SesionFormViewModel _viewModel;

        public StartSessionView()
        {
            InitializeComponent();
            _viewModel = new();
            DataContext = _viewModel;

            // Closing after a successful start is driven by this event, not by the key handler.
            _viewModel.SessionOpened += _viewModel_SessionOpened;
            Loaded += StartSessionView_Loaded;
        }

        public StartSessionView(SesionFormViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;

            _viewModel.SessionOpened += _viewModel_SessionOpened;
            Loaded += StartSessionView_Loaded;
        }

        #region "       Events      "

        private void StartSessionView_Loaded(object sender, RoutedEventArgs e)
        {
            TxtInitialValue.Focus();
            TxtInitialValue.SelectAll();
        }

        private void _viewModel_SessionOpened()
        {
            Close();
        }

        private async void TxtInitialValue_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                e.Handled = true;
                // If starting the session does not raise SessionOpened, the window stays open for
                // another attempt.
                await _viewModel.SafeStartSessionAsync();
            }
        }

        private void BtnClose_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        #endregion
    }
}

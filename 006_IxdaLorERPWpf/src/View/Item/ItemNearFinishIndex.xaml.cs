/*
 * Code-behind for a control that lists items near finishing and loads its view model on Loaded. It
 * prints the list, or turns the ticked rows into a new purchase invoice shown in a maximized modal
 * window. The hosted invoice view closes that window by raising CloseRequested.
 */
using System.Windows;
using System.Windows.Controls;
namespace IxdaLor.ERP.Wpf.View.Item
{
    public partial class ItemNearFinishIndex : UserControl, IxdaLorApp.IWindow
    {
        private readonly ViewModel.ItemNearFinishs.IndexViewModel _viewModel;
        private readonly IxdaLorApp.ERPServices _service;

        public ItemNearFinishIndex()
        {
            InitializeComponent();

            _viewModel = new ViewModel.ItemNearFinishs.IndexViewModel(this);
            DataContext = _viewModel;
            _service = new IxdaLorApp.ERPServices();

            Loaded += (s, e) =>
            {
                // Started without awaiting, so the control can appear before the rows arrive.
                _viewModel.LoadAsync().GetAwaiter();
            };
        }

        #region Controles
        public List<object> GetControles()
        {
            // Empty list: this view exposes no controls through IWindow.
            return
            [

            ];
        }
        #endregion

        private void Button_Click_1(object sender, RoutedEventArgs e)
        {
            // With no rows, a message is shown instead of the report.
            if (_viewModel.ItemNearFinishGridRows.Count() > 0)
            {
                Report.ItemNearFinishReport itemMovementReport = new Report.ItemNearFinishReport(_viewModel);
                itemMovementReport.Show();
            }
            else
            {
                _service.DisplayMessage(Core.Resources.Messages.NoDataForPrint);
            }
        }

        private void Button_Click_3(object sender, RoutedEventArgs e)
        {
            // A null row collection falls through to the same SelectItem message that an empty
            // selection gets.
            if (_viewModel.ItemNearFinishGridRows != null)
            {
                // Only rows whose IsSelected flag is set are passed on to the invoice.
                var selectedRows = _viewModel.ItemNearFinishGridRows.Where(i => i.IsSelected).ToList();
                if (selectedRows.Count() < 1) { _service.DisplayMessage(Core.Resources.Messages.SelectItem); return; }

                var view = Helpers.OpenViews.OpenViewHelper.CreatePurchaseInvoiceView(selectedRows);
                var window = new Window
                {
                    Title = Localization.TranslationSource.Instance["InsertInitialInvoiceTitle"],
                    Content = view,
                    Icon = Extentions.ImageExtentsion.GetImageSource("logo_1.png"),
                    Background = GetImageBrush(),
                    WindowStartupLocation = WindowStartupLocation.CenterScreen,
                    WindowState = WindowState.Maximized
                };

                // The hosted view decides when the window closes by raising CloseRequested.
                view.CloseRequested += (s, args) =>
                {
                    window.Close();
                };

                // ShowDialog blocks this handler until the invoice window is closed.
                window.ShowDialog();
                return;
            }
            _service.DisplayMessage(Core.Resources.Messages.SelectItem);
        }

        /// <summary>
        /// Builds the window background from the packed background.png; if loading throws, null is
        /// returned and the window gets no background brush.
        /// </summary>
        private static System.Windows.Media.ImageBrush GetImageBrush()
        {
            try
            {
                var bgBrush = new System.Windows.Media.ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)))
                {
                    Opacity = 1
                };
                return bgBrush;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}

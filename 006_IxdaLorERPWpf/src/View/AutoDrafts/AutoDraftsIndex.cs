/*
 * Lists automatic purchase drafts and opens the selected one in a maximized modal window for
 * approval. The list reloads after that window closes. It also loads when the control is loaded
 * and on refresh.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers.OpenViews;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.AutoDrafts;
using IxdaLor.ERP.Wpf.View.PurchaseInvoices;

namespace IxdaLor.ERP.Wpf.View.AutoDrafts;

public partial class AutoDraftsIndex : UserControl, IWindow
{
    private readonly IndexViewModel _viewModel;
    private readonly ERPServices _service;

    public AutoDraftsIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel(this);
        DataContext = _viewModel;
        _service = new ERPServices();
        Loaded += async (_, __) => await _viewModel.LoadAsync();
    }

    public List<object> GetControles() => [];

    private async void Refresh_Click(object sender, RoutedEventArgs e)
    {
        await _viewModel.LoadAsync();
    }

    private async void OpenDraft_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.SelectedDraft == null)
        {
            _service.DisplayMessage(IxdaLor.ERP.Core.Resources.Messages.SelectItem);
            // Without a selected draft there is no id to open, so the handler stops after the
            // message.
            return;
        }

        try
        {
            // The helper builds the purchase invoice view for the draft's id. The controller it
            // returns is both the window content and the source of the close request.
            var controller = OpenViewHelper.CreatePurchaseInvoiceView(
                _viewModel.SelectedDraft.Id,
                true,
                new IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices.IndexViewModel(this));

            var win = new Window
            {
                Title = Localization.TranslationSource.Instance["ApprovePurchaseDraftTitlePrefix"] + _viewModel.SelectedDraft.Number,
                Content = controller,
                Icon = "logo_1.png".GetImageSource(),
                Background = GetImageBrush(),
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                WindowState = WindowState.Maximized
            };

            // Lets the invoice view close its host window, which ends ShowDialog so the reload
            // below runs.
            controller.CloseRequested += (_, __) => win.Close();
            win.ShowDialog();

            // Reloads after the dialog so the list reflects any changes made in it.
            await _viewModel.LoadAsync();
        }
        catch (Exception ex)
        {
            // Errors from building or showing the view are logged instead of thrown, because an
            // exception leaving an async void handler would not reach a caller.
            _service.LogError("AutoDrafts / OpenDraft_Click", null, ex);
        }
    }

    /// <summary>
    /// Returns null when the packaged background image cannot be loaded, so the window then has no
    /// background brush.
    /// </summary>
    private static ImageBrush? GetImageBrush()
    {
        try
        {
            return new ImageBrush(new BitmapImage(new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)))
            {
                Opacity = 1.0
            };
        }
        catch
        {
            return null;
        }
    }
}

/*
 * Dashboard of account-tree report tiles. On load it disables itself, shows an animated wait
 * label, loads the view model and re-enables once loading finishes. Each tile click opens either a
 * tab or a modal DisplayAccountsView dialog; the tab holds an AccountsReportForm built from an
 * IndexViewModel with an account code, or the inventory index. The _isLoadComplete flag is the
 * only link between the load handler and the wait animation.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using IxdaLor.ERP.Wpf.Helpers.Tabs;
using IxdaLor.ERP.Wpf.Helpers.Background;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.View.Account;
using IxdaLor.ERP.Wpf.View.DisplayAccounts;
using IxdaLor.ERP.Wpf.View.Inventory;
using IxdaLor.ERP.Wpf.ViewModel.AccountTreeReport;

namespace IxdaLor.ERP.Wpf.View.AccountTreeReport
{
	/// <summary>
	/// Interaction logic for AccountTreeReportIndex.xaml
	/// </summary>
	public partial class AccountTreeReportIndex : UserControl
	{
		readonly IndexViewModel _viewModel;
		/// <summary>
		/// Set by the Loaded handler when loading finishes and read by Loading to stop the
		/// animation; Loading resets it to false when it exits.
		/// </summary>
		bool _isLoadComplete = false;
		/// <summary>
		/// Read through the translation source on every tick, so the current language is used each
		/// time.
		/// </summary>
		private static string message => TranslationSource.Instance["PleaseWaitLabel"];
		public AccountTreeReportIndex()
		{
			this.InitializeComponent();
			_viewModel = new IndexViewModel();
			DataContext = _viewModel;
			this.Loaded += AccountTreeReportIndex_Loaded;
		}

		private async void AccountTreeReportIndex_Loaded(object sender, RoutedEventArgs e)
		{
			this.IsEnabled = false;
			LblWait.Visibility = System.Windows.Visibility.Visible;
			// Loading is not awaited: it returns at its first delay and keeps animating while
			// LoadAsync runs.
			Loading();
			await _viewModel.LoadAsync();
			_isLoadComplete = true;
			this.IsEnabled = true;

		}

		/// <summary>
		/// Cycles the label through ".", "..", "..." and no dots every 250 ms, checking the flag
		/// before each step, so the label hides within about one tick after loading ends. The
		/// 10000-step cap stops it after about 2500 seconds even if loading never completes.
		/// </summary>
		public async void Loading()
		{
			var p = "";
			for (int i = 0; i < 10000; i++)
			{
				if (_isLoadComplete) break;
				switch (p)
				{
					case "":
						p = ".";
						break;
					case ".":
						p = "..";
						break;
					case "..":
						p = "...";
						break;
					case "...":
						p = "";
						break;
				}
				LblWait.Content = p + message;
				await Task.Delay(250);
			}
			_isLoadComplete = false;
			LblWait.Visibility = System.Windows.Visibility.Hidden;
		}

		private void StackPanel_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TabHost.Open("CustomersReport", new AccountsReportForm(new IndexViewModel("10301")), TranslationSource.Instance["CustomersReportTabTitle"]);
		}

		private void SupplierPanelClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TabHost.Open("SuppliersReport", new AccountsReportForm(new IndexViewModel("20101")), TranslationSource.Instance["SuppliersReportTabTitle"]);
		}

		private void StackPanel_MouseLeftButtonDown_1(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			// Opens the accounts list for the given code as a modal dialog with the shared
			// background brush.
			var window = new DisplayAccountsView("10201");
			window.Background = BackgroundHelper.GetImageBrush();
			window.ShowDialog();
		}

		private void StackPanel_MouseLeftButtonDown_2(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			var window = new DisplayAccountsView("10202");
			window.Background = BackgroundHelper.GetImageBrush();
			window.ShowDialog();
		}

		private void Grid_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TabHost.Open("InventoryDetailsIndex", new InventoryDetailsIndex(), TranslationSource.Instance["InventoryTabTitle"]);
		}

		/// <summary>
		/// Returns null instead of throwing when the packed background image cannot be loaded.
		/// </summary>
		private static ImageBrush GetImageBrush()
		{
			try
			{
				var ib = new ImageBrush(new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/Image/background.png", UriKind.Absolute)))
				{
					Opacity = 1
				};
				return ib;
			}
			catch (Exception)
			{
				return null;
			}
		}

		private void StackPanel_MouseLeftButtonDown_3(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TabHost.Open("InventoryDetailsIndex", new InventoryDetailsIndex(), TranslationSource.Instance["InventoryTabTitle"]);
		}

		private void StackPanel_MouseLeftButtonDown_4(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TabHost.Open("OtherCreditorsReport", new AccountsReportForm(new IndexViewModel("201")), TranslationSource.Instance["OtherCreditorsReportTabTitle"]);
		}

		private void StackPanel_MouseLeftButtonDown_5(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TabHost.Open("DebtorsReport", new AccountsReportForm(new IndexViewModel("103")), TranslationSource.Instance["OtherDebtorsReportTabTitle"]);
		}

		private void FixedAssetsPanelClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			TabHost.Open("FixedAssetsReport", new AccountsReportForm(new IndexViewModel("101")), TranslationSource.Instance["FixedAssetsReportTabTitle"]);
		}

		private void ToggleDesign_Click(object sender, System.Windows.RoutedEventArgs e)
		{
			_viewModel.IsNewDesign = !_viewModel.IsNewDesign;
		}
}
}

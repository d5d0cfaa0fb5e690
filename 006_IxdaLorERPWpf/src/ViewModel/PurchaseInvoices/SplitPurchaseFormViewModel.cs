using MediatR;
using IxdaLor.ERP.Application.Handler.Command.ItemComponnet.PurchaseInvoice.CreditPurchaseInvoice;
using IxdaLor.ERP.Application.Handler.Command.ItemComponnet.PurchaseInvoice.UpdatePurchaseInvoice;
using IxdaLor.ERP.Application.Handler.Query.ItemComponnet.PurchaseInvoice.SearchPurchaseInvoice;
using IxdaLor.ERP.Application.Repository.ItemComponent.PurchaseInvoice;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions.ExceptionExtentions;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions.IntExtentionMethod;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions.LinqExtensions;
using IxdaLor.ERP.Core.Models.Enum.Excel;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Models.ItemComponent.PurchaseInvoice;
using IxdaLor.ERP.Core.Models.Locker.UserLocker;
using IxdaLor.ERP.Core.Models.Report;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Infrastructure.Reporting.MainWindow;
using IxdaLor.ERP.Wpf.Commands.Excels;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.AlertHelper;
using IxdaLor.ERP.Wpf.Helpers.ExcelHeaders;
using IxdaLor.ERP.Wpf.Helpers.Handler;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Helpers.Paths;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Wpf.Helpers.SoundHelper;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.Excels;
using IxdaLor.ERP.Wpf.View.ItemComponent.Item.BarcodeHelper;
using IxdaLor.ERP.Wpf.View.ItemComponent.Item.ItemHelper;
using IxdaLor.ERP.Wpf.View.Locker.SearchModal;
using IxdaLor.ERP.Wpf.View.PaymentMethod.SearchModal;
using IxdaLor.ERP.Wpf.View.Printing;
using IxdaLor.ERP.Wpf.View.Tools.MeasureUnitTools;
using IxdaLor.ERP.Wpf.View.UserBox.SearchModal;
using IxdaLor.ERP.Wpf.View.ValueAddedTax.SearchModal;
using IxdaLor.ERP.Wpf.ViewModel.Item.ItemReport;
using IxdaLor.ERP.Wpf.ViewModel.PaymntMethod.SearchModal;
using IxdaLor.ERP.Wpf.ViewModel.Printing;
using IxdaLor.ERP.Wpf.ViewModel.ValueAddedTax.SearchModal;
using IxdaLor.ERP.Wpf.ViewModel.UserBox;
using IxdaLor.ERP.WPF.Controls.SearchWindow;
using IxdaLor.ERP.WPF.Controls.SearchWindow.SearchWindow;
using IxdaLor.ERP.WPF.Controls.SearchWindow.SearchWindow.DynamicSearchWindow;
using IxdaLor.ERP.Wpf.ViewModel.Choice;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using TalroNex.MVVM.Modal;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.ViewModel.Item.ItemBarcode;
using Xceed.Wpf.Toolkit.PropertyGrid.Attributes;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
	/// <summary>
	/// A purchase form whose only change from FormViewModel is how it recognises a line that
	/// already exists. Everything else, including construction, is passed on to the base.
	/// </summary>
	public class SplitPurchaseFormViewModel : FormViewModel
	{
		public SplitPurchaseFormViewModel(IWindow window, IndexViewModel indexViewModel, bool fromIndex, bool isFromNearFinash) : base(window, indexViewModel, fromIndex, isFromNearFinash)
		{
        }

        /// <summary>
        /// Two lines count as the same only if the base rules match and their unit prices are also
        /// equal. So the same item entered at a different price stays a separate line instead of
        /// being treated as a match. For example, an item at 10 and the same item at 12 give two
        /// lines.
        /// </summary>
        protected override bool IsSameDetailRow(PurchaseInvoiceDetailsRow existing, PurchaseInvoiceDetailsRow candidate)
        {
			return base.IsSameDetailRow(existing, candidate) && existing.Price == candidate.Price;
        }
    }
}

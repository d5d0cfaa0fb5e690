/*
 * A purchase form view model that passes every constructor argument to FormViewModel unchanged. It
 * overrides only how detail rows are matched: two rows count as the same line only when the base
 * rule matches and their prices are also equal.
 */
using MediatR;
using IxdaLor.ERP.Core.Models.Enum.Excel;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using IxdaLor.ERP.Wpf.Helpers.Date;
using IxdaLor.ERP.Core.Extension;
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Service;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System.Net.Http.Headers;
using System.Security.Principal;
using System.Windows;
using System.Windows.Threading;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Extensions.GeneralExtentions;

namespace IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices
{
	public class SplitPurchaseFormViewModel : FormViewModel
	{
		public SplitPurchaseFormViewModel(IWindow window, IndexViewModel indexViewModel, bool fromIndex, bool isFromNearFinash) : base(window, indexViewModel, fromIndex, isFromNearFinash)
		{
        }

        protected override bool IsSameDetailRow(PurchaseInvoiceDetailsRow existing, PurchaseInvoiceDetailsRow candidate)
        {
			// The && short-circuits, so the prices are compared only after the base rule matches.
			// For example, two rows the base rule matches with prices 5.00 and 5.50 give false
			// here.
			return base.IsSameDetailRow(existing, candidate) && existing.Price == candidate.Price;
        }
    }
}

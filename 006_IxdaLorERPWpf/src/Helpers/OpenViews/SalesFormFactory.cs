using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.ShipChandling;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using System;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.Helpers.OpenViews
{
    /// <summary>
    /// Chooses the sales invoice UserControl. Ship activity takes priority over the
    /// SalesInvoiceType setting.
    /// </summary>
    public static class SalesFormFactory
    {
        /// <summary>
        /// Returns true if the current activity is Ship.
        /// </summary>
        private static bool IsShipActivity => IxdaLorApp.Activity.Profile.Domain == ActivityDomain.ShipChandling;

        /// <summary>
        /// Returns true if SplitView content type is active.
        /// </summary>
        private static bool IsSplitView => IxdaLorApp.ERPSettingProperty.SalesInvoiceType == (int)Core.Models.Enums.SalesInvoiceViewType.SplitInvoice;

        /// <summary>
        /// Builds the form for a new invoice, pre-filled with items, which may be null.
        /// </summary>
        public static UserControl CreateNew(List<InputDetailGridRow> items = null)
        {
            // Ship activity always uses the unified form directly
            if (IsShipActivity)
                return new ShipSalesInvoiceForm(items);

            // Other activities use the setting-based content type
            if (!IsSplitView)
                return new SecondSalesInvoiceForm(items);

            // Reached only when the activity is not ship and SalesInvoiceType is 4.
            return new SplitSalesInvoiceForm(items);
        }

        /// <summary>
        /// Makes the same choice as CreateNew for an existing invoice, with the branches in reverse
        /// order: ship is tested last but still overrides the setting.
        /// </summary>
        public static UserControl CreateForEdit(Guid salesInvoiceId, bool isEditProcess = false)
        {
            if (!IsShipActivity)
            {
                if (!IsSplitView)
                    return new SecondSalesInvoiceForm(salesInvoiceId, isEditProcess);

                return new SplitSalesInvoiceForm(salesInvoiceId, isEditProcess);
            }

            return new ShipSalesInvoiceForm(salesInvoiceId, isEditProcess);
        }
    }
}

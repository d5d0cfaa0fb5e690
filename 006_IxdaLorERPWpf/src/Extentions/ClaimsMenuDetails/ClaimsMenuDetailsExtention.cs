/*
 * Converts claims-menu detail records both ways between the core models and the WPF grid rows. The
 * outbound mapping copies the display fields, and the inbound mapping keeps only what an input
 * model needs.
 */
using IxdaLor.ERP.Core.Models.ClaimsMenuDetails;
using IxdaLor.ERP.Wpf.ViewModel.ClaimsMenus;

namespace IxdaLor.ERP.Wpf.Extentions.ClaimsMenuDetails
{
    public static class ClaimsMenuDetailsExtention
    {

        public static ClaimsMenuDetailsGridRow Grid(this OutputModel model)
        {
            return new ()
            {
                Id = model.Id,   
                SupplierAccount = model.SupplierAccount, 
                Number = model.Number,
                Value =model.Value, 
                SupplierBalance = model.SupplierBalance,
                LastExchangeVoucherDate =model.LastExchangeVoucherDate ?? "",
                Status = model.Status
            };
        }

        public static IEnumerable<ClaimsMenuDetailsGridRow> ToGrid(this IEnumerable<OutputModel> items)
           => items.Select(i => Grid(i));

        /// <summary>
        /// Only the supplier account's Key and the Value go back; Id, Number, balance, date and
        /// status are dropped.
        /// </summary>
        public static InputModel InputModel(this ClaimsMenuDetailsGridRow model)
            => new()
            {
                SupplierAccountId = model.SupplierAccount.Key,
               Value =model.Value,
            };

        /// <summary>
        /// Unlike the lazy ToGrid, this materialises a List at once.
        /// </summary>
        public static List<InputModel> ToInputModel(this IEnumerable<ClaimsMenuDetailsGridRow> items)
            => items.Select(i => InputModel(i)).ToList();
    }
}

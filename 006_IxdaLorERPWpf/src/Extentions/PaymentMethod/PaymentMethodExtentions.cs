/*
 * Projects payment-method output models into PaymentGridRow objects for a grid. Scalar fields are
 * copied as they are, and the optional Bank pair is split into separate id and name columns.
 */
using IxdaLor.ERP.Core.Models.PaymentMethods;
using IxdaLor.ERP.Wpf.ViewModel.PaymentMehtod;
using System;
using System.Collections.Generic;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.PaymentMethod
{
    public static class PaymentMethodExtentions
    {
        public static PaymentGridRow ToGridRow(this OutputModel model)
        {
            return new()
            {
                Id = model.Id,
                Name = model.Name,
                BankAccountNumber = model.BankAccountNumber,
                BankId = model.Bank != null ? model.Bank.Key : Guid.Empty,
                BankName = model.Bank != null ? model.Bank.Value : String.Empty,
                DiscountPercentage = model.DiscountPercentage
            };
        }

        /// <summary>
        /// The projection is lazy, so each enumeration maps the models again and creates new
        /// PaymentGridRow instances.
        /// </summary>
        public static IEnumerable<PaymentGridRow> ToGridRows(this IEnumerable<OutputModel> items) =>
         items.Select(C => C.ToGridRow());
    }
}

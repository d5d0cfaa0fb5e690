/*
 * Projects recovered purchases into a summary model and into an extended model whose lines are
 * converted by the recovered purchase detail extensions. The supplier name and the invoice number
 * both come through the linked PurchaseInvoice. That invoice, its TargetAccount and User must
 * therefore be loaded for in-memory conversion.
 */
using IxdaLor.ERP.Core.Entities.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Entities.RecoveredPurchases;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoices;
using IxdaLor.ERP.Core.Extensions.RecoveredPurchaseDetails;
using IxdaLor.ERP.Core.Models.RecoveredPurchases;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Core.Extensions.RecoveredPurchases
{
    public static class AsRecoveredPurchase
    {
        /// <summary>
        /// Summary projection: Totel is exposed as TotelPrice, and SupplierName is the name of the
        /// linked invoice's target account.
        /// </summary>
        public static Expression<Func<RecoveredPurchase, OutputModel>> Model
        {
            get
            {
                return u => new OutputModel
                {
                    Number = u.Number,
                    Date = u.Date,
                    PurchaseInvoiceNumber = u.PurchaseInvoice.Number,
                    TotelPrice = u.Totel,
                    UserName = u.User.Name,
                    Id = u.Id,
                    SupplierName = u.PurchaseInvoice.TargetAccount.Name
                };
            }
        }

        /// <summary>
        /// Compiles Model on every call and runs it on one entity; a null argument or an unloaded
        /// PurchaseInvoice throws NullReferenceException.
        /// </summary>
        public static OutputModel ToModel(this RecoveredPurchase recoveredPurchase)
            => Model.Compile().Invoke(recoveredPurchase);

        public static ICollection<OutputModel> ToModels(this IEnumerable<RecoveredPurchase> recoveredPurchases)
            => recoveredPurchases.Select(i => i.ToModel()).ToList();
        /// <summary>
        /// Unlike Model, this sets no Id, so Id keeps the default that ExtendOutputModel gives it;
        /// it also adds the detail lines, each with its Price times Quantity total.
        /// </summary>
        public static Expression<Func<RecoveredPurchase, ExtendOutputModel>> ExtendModel
        {
            get
            {
                return u => new ExtendOutputModel
                {

                    SupplierName = u.PurchaseInvoice.TargetAccount.Name,
                    PurchaseInvoiceNumber = u.PurchaseInvoice.Number,
                    Number = u.Number,
                    TotelPrice = u.Totel,
                    Date = u.Date,
                    UserName = u.User.Name,
                    RecoveredPurchaseDetails = u.RecoveredPurchaseDetails.ToOutputModel()
                };
            }
        }

        /// <summary>
        /// Compiles ExtendModel per call; a null RecoveredPurchaseDetails collection makes the
        /// detail ToOutputModel throw ArgumentNullException from Select.
        /// </summary>
        public static ExtendOutputModel ToExtendModel(this RecoveredPurchase recoveredPurchase)
            => ExtendModel.Compile().Invoke(recoveredPurchase);

        /// <summary>
        /// Eager List mapping; an empty sequence gives an empty list.
        /// </summary>
        public static ICollection<ExtendOutputModel> ToExtendModels(this IEnumerable<RecoveredPurchase> recoveredPurchases)
            => recoveredPurchases.Select(i => i.ToExtendModel()).ToList();
    }
}

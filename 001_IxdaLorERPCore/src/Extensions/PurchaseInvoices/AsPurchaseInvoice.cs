/*
 * Turns purchase invoice entities into flat output models in three shapes: a summary, an extended
 * form that carries the invoice's detail lines, and a variant that puts one fixed literal in place
 * of the supplier invoice number and payment account name. Each shape is an expression tree that a
 * LINQ provider can use inside a query projection. Matching extension methods compile that same
 * tree and run it over one entity or a sequence. For in-memory use, every navigation property the
 * chosen shape reads must be loaded, because the compiled delegate throws NullReferenceException
 * when it dereferences a null one.
 */
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.PurchaseInvoices;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using IxdaLor.ERP.Core.Extensions.PurchaseInvoiceDetails;
namespace IxdaLor.ERP.Core.Extensions.PurchaseInvoices
{
    public static class AsPurchaseInvoice
    {
        /// <summary>
        /// Summary projection: it reads Name through TargetAccount, Currency, PaymentAccount, User
        /// and Inventory, and copies the totals, dates, status and exchange-rate fields as they
        /// are, without recomputing any of them.
        /// </summary>
        public static Expression<Func<PurchaseInvoice, OutputModel>> Model
        {
            get
            {
                // Each read of the property builds a new expression tree; nothing here caches it.
                return u => new OutputModel
                {
                    Id = u.Id,
                    SupplierInvoiceNumber = u.SupplierInvoiceNumber,
                    TargetAccountName = u.TargetAccount.Name,
                    Currency = u.Currency.Name,
                    Number = u.Number,
                    PaymentAccountName = u.PaymentAccount.Name,
                    Totel = u.Totel,
                    Date = u.Date,
                    Type = u.Type,
                    InvoiceStatus = u.Status,
                    ExpectedArravalDate = u.ExpectedArravalDate,
                    PolicyNumber = u.PolicyNumber,
                    ExpectedExitDate = u.ExpectedExitDate,
                    NewExchangeRata = u.NewExchangeRate,
                    TotelLiby = u.TotelLiby,
                    TotelExpenses = u.TotelExpenses,
                    TotelReduction = u.TotelReduction,
                    SupplierInvoiceDate = u.SupplierInvoiceDate,
                    PaidValue = u.PaidValue,
                    UserName = u.User.Name,
                    Note = u.Note,
                    InventoryName = u.Inventory.Name,
                    Classification = u.Classification,
                    IsCertified = u.IsCertified
                };
            }
        }
        /// <summary>
        /// Compiles Model on every call and invokes it on this one entity, so the result matches
        /// what a query projecting with Model would select; a null argument throws
        /// NullReferenceException at the first member read.
        /// </summary>
        public static OutputModel ToModel(this PurchaseInvoice purchaseInvoices)
            => Model.Compile().Invoke(purchaseInvoices);

        /// <summary>
        /// Materializes a List eagerly, compiling the tree once per entity; an empty sequence gives
        /// an empty list, and a null one throws ArgumentNullException from Select.
        /// </summary>
        public static ICollection<OutputModel> ToModels(this IEnumerable<PurchaseInvoice> purchaseInvoices)
            => purchaseInvoices.Select(i => i.ToModel()).ToList();

        /// <summary>
        /// Detailed projection: unlike Model it exposes the total as TotelPrice and adds ImagePath,
        /// ExchangeRate and the detail lines, but it leaves out NewExchangeRate and TotelLiby.
        /// </summary>
        public static Expression<Func<PurchaseInvoice, ExtendOutputModel>> ExtendModel
        {
            get
            {
                // Detail lines are converted inside the tree by ToOutputModel from the
                // PurchaseInvoiceDetails extensions, not mapped member by member here.
                return u => new ExtendOutputModel
                {
                    Id = u.Id,
                    SupplierInvoiceNumber = u.SupplierInvoiceNumber,
                    TargetAccountName = u.TargetAccount.Name,
                    CurrencyName = u.Currency.Name,
                    Number = u.Number,
                    PaymentAccountName = u.PaymentAccount.Name,
                    TotelPrice = u.Totel,
                    Date = u.Date,
                    Type = u.Type,
                    InvoiceStatus = u.Status,
                    ExpectedArravalDate = u.ExpectedArravalDate,
                    PolicyNumber = u.PolicyNumber,
                    ExpectedExitDate = u.ExpectedExitDate,
                    InventoryName = u.Inventory.Name,
                    Classification = u.Classification,
                    Note = u.Note,
                    UserName = u.User.Name,
                    PaidValue = u.PaidValue,
                    ImagePath = u.ImagePath,
                    SupplierInvoiceDate = u.SupplierInvoiceDate,
                    TotelReduction = u.TotelReduction,
                    TotelExpenses = u.TotelExpenses,
                    PurchaseInvoicedetails = u.PurchaseInvoicedetails.ToOutputModel(),
                    ExchangeRate = u.ExchangeRate,
                    IsCertified = u.IsCertified
                };
            }
        }

        /// <summary>
        /// Compiles ExtendModel per call, so PurchaseInvoicedetails must be loaded along with the
        /// summary navigations.
        /// </summary>
        public static ExtendOutputModel ToExtendModel(this PurchaseInvoice purchaseInvoices)
            => ExtendModel.Compile().Invoke(purchaseInvoices);

        public static ICollection<ExtendOutputModel> ToExtendModels(this IEnumerable<PurchaseInvoice> purchaseInvoices)
            => purchaseInvoices.Select(i => i.ToExtendModel()).ToList();

        /// <summary>
        /// Same fields as Model, except that SupplierInvoiceNumber and PaymentAccountName both get
        /// one fixed literal instead of entity data, so PaymentAccount is never dereferenced and
        /// may be null; the other navigations must still be loaded.
        /// </summary>
        public static Expression<Func<PurchaseInvoice, OutputModel>> FirstProductoModel
        {
            get
            {
                return u => new OutputModel
                {
                    Id = u.Id,
                    SupplierInvoiceNumber = "لا يوجد",
                    TargetAccountName = u.TargetAccount.Name,
                    Currency = u.Currency.Name,
                    Number = u.Number,
                    PaymentAccountName = "لا يوجد",
                    Totel = u.Totel,
                    Date = u.Date,
                    Type = u.Type,
                    InvoiceStatus = u.Status,
                    ExpectedArravalDate = u.ExpectedArravalDate,
                    PolicyNumber = u.PolicyNumber,
                    ExpectedExitDate = u.ExpectedExitDate,
                    NewExchangeRata = u.NewExchangeRate,
                    TotelLiby = u.TotelLiby,
                    TotelExpenses = u.TotelExpenses,
                    TotelReduction = u.TotelReduction,
                    SupplierInvoiceDate = u.SupplierInvoiceDate,
                    PaidValue = u.PaidValue,
                    UserName = u.User.Name,
                    Note = u.Note,
                    InventoryName = u.Inventory.Name,
                    Classification = u.Classification,
                    IsCertified = u.IsCertified
                };
            }
        }
        /// <summary>
        /// Compiles FirstProductoModel per call; unlike ToModel, it works on an entity whose
        /// PaymentAccount is not loaded.
        /// </summary>
        public static OutputModel ToFirstProductoModel(this PurchaseInvoice purchaseInvoices)
            => FirstProductoModel.Compile().Invoke(purchaseInvoices);
        /// <summary>
        /// Eager List mapping, with the same empty and null behaviour as ToModels.
        /// </summary>
        public static ICollection<OutputModel> ToFirstProductoModels(this IEnumerable<PurchaseInvoice> purchaseInvoices)
            => purchaseInvoices.Select(i => i.ToFirstProductoModel()).ToList();
    }
}

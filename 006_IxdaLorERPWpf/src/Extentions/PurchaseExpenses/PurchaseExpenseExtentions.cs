/*
 * Converts between purchase-expense grid rows and the core input and output models. The
 * row-to-input mapping is kept as an expression tree in Model. ToModel compiles that tree on every
 * call before invoking it, so ToModels compiles n times for n rows. Output models map back to rows
 * that carry only Expense and Value.
 */
using IxdaLor.ERP.Core.Models.PurchaseExpenses;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.ViewModel.PaymentMehtod;
using IxdaLor.ERP.Wpf.ViewModel.PurchaseInvoices;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions.PurchaseExpenses
{
    public static class PurchaseExpenseExtentions
    {
        /// <summary>
        /// Each get builds a new expression tree, which is why repeated compilation cannot reuse a
        /// cached delegate.
        /// </summary>
        public static Expression<Func<PurchaseExpenseGridRow, InputModel>> Model
        {
            get
            {
                return model => new InputModel
                {
                    Value = model.Value,
                    Expense = model.Expense
                };
            }
        }
        public static InputModel ToModel(this PurchaseExpenseGridRow purchaseExpense)
        {
            return Model.Compile()(purchaseExpense);
        }


        public static List<InputModel> ToModels(this ObservableCollection<PurchaseExpenseGridRow> purchaseExpenses) =>
       purchaseExpenses.Select(b => b.ToModel()).ToList();



        public static PurchaseExpenseGridRow OutputExtendModel(this OutputModel model)
        {
            return new PurchaseExpenseGridRow
            {
                Expense = model.Expense, 
                Value = model.Value
            };
        }

        /// <summary>
        /// Materialized with ToList, so the returned collection is a snapshot rather than a
        /// deferred query.
        /// </summary>
        public static ICollection<PurchaseExpenseGridRow> ToOutputExtendModel(this IEnumerable<OutputModel> models) =>
         models.Select(m => m.OutputExtendModel()).ToList();
    }
}

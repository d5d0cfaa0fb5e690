/*
 * Maps expense output models to ExpenseGridRow rows through one projection kept as an expression
 * tree. The single-item and list conversions both compile that expression and run it.
 */
using IxdaLor.ERP.Core.Models.Expenses;
using IxdaLor.ERP.Wpf.ViewModel.Expenses;
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Linq;

namespace IxdaLor.ERP.Wpf.Extentions.Expenses
{
    public static class ExpenseExtentions
    {
        public static Expression<Func<OutputModel, ExpenseGridRow>> Grid
        {
            get
            {
                return model => new ExpenseGridRow
                {
                    Id = model.Id,
                    Classification = model.Classification,
                    Name = model.Name,
                };
            }
        }
        /// <summary>
        /// Compiles the expression anew on every call, so each converted row pays that compile
        /// cost; ToGridRows then materializes all rows into a List.
        /// </summary>
        public static ExpenseGridRow ToGrid(this OutputModel outputModel)
        => Grid.Compile()(outputModel);
        public static ICollection<ExpenseGridRow> ToGridRows(this IEnumerable<OutputModel> outputModels)
        => outputModels.Select(b => b.ToGrid()).ToList();
    }


}

/*
 * Maps treasury output models to grid rows through one expression tree holding the Id, Name and
 * IsAvailable assignments.
 */
using IxdaLor.ERP.Core.Models.Treasury;
using IxdaLor.ERP.Wpf.ViewModel.Treasury;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions.Treasury;

public static class TreasuryExtension
{
    /// <summary>
    /// An expression-bodied property, so each access builds a new expression tree.
    /// </summary>
    public static Expression<Func<OutputModel, TreasuryGridRow>> Model
    => m => new TreasuryGridRow
    {
        Id = m.Id,
        Name = m.Name,
        IsAvailable = m.IsAvailable,
    };
    /// <summary>
    /// Compile runs on every call, so ToGridRows compiles the expression once per element.
    /// </summary>
    public static TreasuryGridRow ToGridRow(this OutputModel model) => Model.Compile()(model);

    public static ICollection<TreasuryGridRow> ToGridRows(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.ToGridRow()).ToList();
    }
}

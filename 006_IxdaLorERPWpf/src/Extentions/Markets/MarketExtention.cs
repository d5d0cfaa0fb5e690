/*
 * Converts market output models into grid rows for the market list. ToGrid copies the number,
 * name, owner, phone, classification and completeness flag. ToGrids maps each model lazily on
 * enumeration.
 */
using IxdaLor.ERP.Core.Models.Markets;
using IxdaLor.ERP.Wpf.ViewModel.Markets;
using System.Linq.Expressions;


namespace IxdaLor.ERP.Wpf.Extentions.Markets;

public static class MarketExtention
{
    /// <summary>
    /// Only these seven fields reach the row; any other data on the output model is not shown in
    /// the grid.
    /// </summary>
    public static MarketGridRow ToGrid(this OutputModel model)
    {
        return new()
        {
            Id = model.Id,
            Number = model.Number,
            Name = model.Name,
            OwnerName = model.OwnerName,
            PhoneNumber = model.PhoneNumber,
            Classification = model.Classification,
            IsCompletedData = model.IsCompletedData,
        };

    }

    public static IEnumerable<MarketGridRow> ToGrids(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.ToGrid());
    }
}

/*
 * Converts marketer output models into grid rows for the marketer list. ToGrid copies the
 * identifying, contact and classification fields along with the completeness flag. ToGrids applies
 * it lazily to a sequence.
 */
using IxdaLor.ERP.Core.Models.Marketers;
using IxdaLor.ERP.Wpf.ViewModel.Marketers;
using System.Linq.Expressions;


namespace IxdaLor.ERP.Wpf.Extentions.Marketers;

public static class MarketerExtention
{
    /// <summary>
    /// IsCompletedData is copied as given and not worked out from the other fields.
    /// </summary>
    public static MarketerGridRow ToGrid(this OutputModel model)
    {
        return new()
        {
            Id = model.Id,
            Name = model.Name,
            Number = model.Number,
            PhoneNumber = model.PhoneNumber,
            Classification = model.Classification,
            MarketingArea = model.MarketingArea,
            IsCompletedData = model.IsCompletedData,
        };

    }

    public static IEnumerable<MarketerGridRow> ToGrids(this IEnumerable<OutputModel> models)
    {
        return models.Select(m => m.ToGrid());
    }
}

/*
 * Maps currency output models to grid rows, carrying the exchange rate and the IsEditable flag,
 * for one item or a lazily mapped sequence.
 */
using IxdaLor.ERP.Core.Models.Currencies;
using IxdaLor.ERP.Wpf.ViewModel.Currencies;

namespace IxdaLor.ERP.Wpf.Extentions.Currencies
{
    public static class CurrenciesExtentions
    {
        public static CurrenciesGridRow ToGridRow(this OutputModel model)
        {
            return new CurrenciesGridRow
            {
                Id = model.Id,
                Name = model.Name,
                Code = model.Code,
                ExchangeRate = model.ExchangeRate,
                IsEditable = model.IsEditable

            };
        }

        public static IEnumerable<CurrenciesGridRow> ToGridRows(this IEnumerable<OutputModel> items)
        => items.Select(C => ToGridRow(C));
    }
}

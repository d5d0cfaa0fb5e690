/*
 * Behaves as the second sales form except for how an added line is matched to an existing row. A
 * row matches only when the item, the measure unit and the price all agree. Because of that, the
 * same item at a different price finds no existing row.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using Microsoft.Extensions.Logging;
using System.Windows;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

public class SplitSalesFormViewModel : SecondFormViewModel
{
    public SplitSalesFormViewModel(IWindow window) : base(window)
    {
    }

    public SplitSalesFormViewModel(Guid salesInvoceId, IWindow window) : base(salesInvoceId, window)
    {
    }

    protected override InputDetailGridRow? FindExistingDetailRow(InputDetailGridRow salesDetailRow)
    {
        return SalesDetailRows.FirstOrDefault(sd =>
            sd.Item.Key == salesDetailRow.Item.Key &&
            sd.MeasureUnit.Key == salesDetailRow.MeasureUnit.Key &&
            sd.Price == salesDetailRow.Price);
    }

}

using IxdaLor.ERP.Core.Entities.RecoveredSales;

namespace IxdaLor.ERP.Application.Dtos.Send.RecoveredSales.V1;

public static class RecoveredSaleDtoExtensions
{
    /// <summary>
    /// Passes DepartmentId through as is, so a return whose DepartmentId is null
    /// publishes a null department.
    /// </summary>
    public static RecoveredSaleCreatedDto ToCreatedDto(this RecoveredSale rs) => new()
    {
        Id = rs.Id,
        DepartmentId = rs.DepartmentId,
        SalesInvoiceId = rs.SalesInvoiceId,
        UserId = rs.UserId,
        Number = rs.Number,
        Total = rs.Total,
        Date = rs.Date,
        PaidValue = rs.PaidValue,
        PaymentAccountId = rs.PaymentAccountId,
        Details = rs.RecoveredSaleDetails.Select(d => new RecoveredSaleDetailDto
        {
            DetailId = d.Id,
            ItemMeasureUnitId = d.ItemMeasureUnitId,
            Quantity = d.Quantity,
            Price = d.Price,
            TotalPrice = d.TotalPrice
        }).ToList()
    };

    /// <summary>
    /// Omits SalesInvoiceId and UserId because the updated payload has no such fields. It passes
    /// DepartmentId through as ToCreatedDto does.
    /// </summary>
    public static RecoveredSaleUpdatedDto ToUpdatedDto(this RecoveredSale rs) => new()
    {
        Id = rs.Id,
        DepartmentId = rs.DepartmentId,
        Number = rs.Number,
        Total = rs.Total,
        Date = rs.Date,
        PaidValue = rs.PaidValue,
        PaymentAccountId = rs.PaymentAccountId,
        Details = rs.RecoveredSaleDetails.Select(d => new RecoveredSaleDetailDto
        {
            DetailId = d.Id,
            ItemMeasureUnitId = d.ItemMeasureUnitId,
            Quantity = d.Quantity,
            Price = d.Price,
            TotalPrice = d.TotalPrice
        }).ToList()
    };
}

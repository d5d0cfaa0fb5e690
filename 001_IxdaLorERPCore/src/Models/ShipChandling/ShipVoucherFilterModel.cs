/*
 * Date range and optional currency for listing ship chandling vouchers.
 */
namespace IxdaLor.ERP.Core.Models.ShipChandling;

public class ShipVoucherFilterModel
{
    /// <summary>
    /// Defaults use DateTime.Now.Date, today at midnight, so the time of day is dropped.
    /// </summary>
    public DateTime StartDate { get; set; } = DateTime.Now.Date;
    public DateTime EndDate { get; set; } = DateTime.Now.Date;
    public Guid? CurrencyId { get; set; }
}

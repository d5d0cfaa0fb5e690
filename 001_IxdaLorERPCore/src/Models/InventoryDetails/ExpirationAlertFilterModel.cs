/*
 * Date range for expiry alerts; both ends default to the current local date and time when
 * constructed.
 */
namespace IxdaLor.ERP.Core.Models.InventoryDetails
{
    public class ExpirationAlertFilterModel
    {
        public DateTime DateFrom { get; set; } = DateTime.Now;
        public DateTime DateTo { get; set; } = DateTime.Now;
    }
}

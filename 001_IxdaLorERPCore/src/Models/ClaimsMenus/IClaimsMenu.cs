/*
 * Shape of a claims menu entry: its date, its decimal value, and an hour range held as FromHour
 * and ToHour.
 */
using IxdaLor.ERP.Core.Models.Enum;


namespace IxdaLor.ERP.Core.Models.ClaimsMenus
{
    public interface IClaimsMenu
    {

        public DateTime Date { get; set; }

        public decimal Value { get; set; }

        TimeSpan FromHour { get; set; }

        TimeSpan ToHour { get; set; }
    }
}

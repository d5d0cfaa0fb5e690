/*
 * Reservation filter for voucher lists. All is 0, so default(VoucherReservationFilter) selects
 * All.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.Vouchers
{
    public enum VoucherReservationFilter : byte
    {
        [Title("All")]   //"الكل" 
        All = 0,

        [Title("Reserved")] //محجوز
        Reserved = 1,

        [Title("NotReserved")]         //ليس محجوز
        NotReserved = 2,
    }
}

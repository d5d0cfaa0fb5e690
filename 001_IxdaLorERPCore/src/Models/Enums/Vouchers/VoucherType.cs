/*
 * Voucher kinds stored as a byte. Debit, Credit, Bord and Claim follow ShipSales = 3 and take 4 to
 * 7.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.Vouchers
{
    public enum VoucherType : byte
    {
        [Title("Exchange")]
        Exchange = 1,

        [Title("Receive")]
        Receive = 2,

        [Title("ShipSales")]
        ShipSales = 3,
        [Title("Debit")] Debit,
        [Title("Credit")] Credit,
        [Title("Bord")] Bord,
        [Title("Claim")] Claim,
    }
}

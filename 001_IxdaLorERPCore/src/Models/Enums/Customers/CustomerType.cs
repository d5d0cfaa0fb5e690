/*
 * Three customer kinds stored as a byte and numbered 1 to 3 explicitly, so 0 names none.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.Customers
{
    public enum CustomerType : byte
    {
        [Title("Customer")]
        Customer = 1,

        [Title("Market")]
        Market = 2,

        [Title("Marketer")]
        Marketer = 3
    }
}

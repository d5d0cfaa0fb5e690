/*
 * Two payment means numbered 1 and 2. Neither member carries a Title attribute.
 */
namespace IxdaLor.ERP.Core.Models.Enums.PaymentMethod
{
    public enum PaymentType
    {
        Cash = 1,

        Check = 2
    }
}

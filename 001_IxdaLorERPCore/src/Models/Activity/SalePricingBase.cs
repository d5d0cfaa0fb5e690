/*
 * Sale pricing base, per piece (0) or per unit (1).
 */
namespace IxdaLor.ERP.Core.Models.Activity;

public enum SalePricingBase
{
    Piece = 0,
    Unit = 1
}

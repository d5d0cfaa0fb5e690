/*
 * Market tiers stored as a byte. T has no explicit value, so it follows Sectoral = 3 and takes 4.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.Market
{
    public enum MarketClassification : byte
    {
        [Title("JumletAljumla")]
        JumletAljumla = 1,

        [Title("Jumla")]
        Jumla = 2,

        [Title("Sectoral")]
        Sectoral = 3,
        [Title("T")] T,
    }
}

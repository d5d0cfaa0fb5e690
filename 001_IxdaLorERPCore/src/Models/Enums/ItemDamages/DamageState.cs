/*
 * Damage outcomes: Damage is 1 and Adjustment is 2. Fixed has no explicit value and takes 3 by
 * following Adjustment.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.ItemDamages
{
    public enum DamageState
    {
        [Title("Damage")]
        //تالف مصاريف
        Damage = 1,

        [Title("Adjustment")]
        //تسوية
        Adjustment = 2,
        [Title("Fixed")] Fixed,

    }
}

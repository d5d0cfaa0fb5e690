/*
 * Expense categories stored as a byte. Only the first two members have explicit values.
 */
using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Models.Enums.ExpenseClassifications
{
    public enum Classification : byte
    {
        [Title("GeneralExpenses")]
        //"المصاريف العامة" 
        GeneralExpenses = 1,

        [Title("ShippingExpenses")]
        //الشحن المصاريف 
        ShippingExpenses = 2,
        /// <summary>
        /// Selling has no explicit value, so it follows ShippingExpenses = 2 and takes 3.
        /// </summary>
        [Title("Selling")] Selling,
    }
}

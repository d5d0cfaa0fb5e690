using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;

namespace IxdaLor.ERP.Wpf.Helpers
{
    /// <summary>
    /// The sale price of a unit for the selected account: a customer on price level 2 or 3 gets
    /// the unit's second or third price where the unit has one; otherwise the given price.
    /// </summary>
    public static class CommissionHelper
    {
        public static decimal CalculateSalePrice(CustomerAccountModel account, decimal price, ItemUnitsModel unit)
        {
            if (account is null || unit is null) return price;
            return account.PriceLevel switch
            {
                2 when unit.SecondPrice > 0 => unit.SecondPrice,
                3 when unit.ThirdPrice > 0 => unit.ThirdPrice,
                _ => price
            };
        }
    }
}

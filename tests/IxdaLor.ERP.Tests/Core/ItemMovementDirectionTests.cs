/*
 * Checks ItemMovementDirection: stock-in types sign +1 and stock-out types −1. Sign and TryGetSign
 * agree on every movement type, and Sign throws exactly where TryGetSign reports no sign.
 */
using IxdaLor.ERP.Core.Extensions.ItemMovements;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;

namespace IxdaLor.ERP.Tests.Core;

public class ItemMovementDirectionTests
{
    [Theory]
    [InlineData(ItemMovementType.PurchaseBill, 1)]
    [InlineData(ItemMovementType.RecoveredSale, 1)]
    [InlineData(ItemMovementType.TransferIn, 1)]
    [InlineData(ItemMovementType.SaleBill, -1)]
    [InlineData(ItemMovementType.RecoveredPurchase, -1)]
    [InlineData(ItemMovementType.Damage, -1)]
    public void Stock_in_is_positive_and_stock_out_negative(ItemMovementType type, int sign)
    {
        Assert.Equal(sign, ItemMovementDirection.Sign(type));
        Assert.True(ItemMovementDirection.TryGetSign(type, out var trySign));
        Assert.Equal(sign, trySign);
        // The signed base quantity is sign × quantity × factor, e.g. SaleBill with 3 units of
        // factor 12 gives −36.
        Assert.Equal(sign * 3 * 12m, ItemMovementDirection.SignedBaseQuantity(type, 3, 12));
    }

    [Fact]
    public void Sign_and_TryGetSign_agree_on_every_type()
    {
        // Types without a direction make TryGetSign return false and Sign throw
        // ArgumentOutOfRangeException.
        foreach (var type in Enum.GetValues<ItemMovementType>())
        {
            if (ItemMovementDirection.TryGetSign(type, out var sign))
                Assert.Equal(sign, ItemMovementDirection.Sign(type));
            else
                Assert.Throws<ArgumentOutOfRangeException>(() => ItemMovementDirection.Sign(type));
        }
    }
}

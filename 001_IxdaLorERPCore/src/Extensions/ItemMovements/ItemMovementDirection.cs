using System;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;

namespace IxdaLor.ERP.Core.Extensions.ItemMovements
{
    /// <summary>
    /// Sign convention for a stock movement: +1 = stock coming in, -1 = stock going out.
    /// </summary>
    public static class ItemMovementDirection
    {
        /// <summary>
        /// Non-throwing form of <see cref="Sign(ItemMovementType)"/>: returns false and a
        /// sign of 0 for a type with no fixed direction.
        /// </summary>
        /// <param name="type">The movement type.</param>
        /// <param name="sign">+1 or -1 when the type has a fixed direction, otherwise 0.</param>
        public static bool TryGetSign(ItemMovementType type, out int sign)
        {
            // Must list the same types with the same signs as Sign. A type added to one and not
            // the other makes the two methods disagree.
            switch (type)
            {
                case ItemMovementType.FirstPeriodProductos:
                case ItemMovementType.PurchaseBill:
                case ItemMovementType.RecoveredSale:
                case ItemMovementType.InterBranchTransferIn:
                case ItemMovementType.TransferIn:
                case ItemMovementType.ManualRecoveredSale:
                    sign = +1;
                    return true;

                case ItemMovementType.RecoveredPurchase:
                case ItemMovementType.SaleBill:
                case ItemMovementType.Damage:
                case ItemMovementType.InterBranchTransferOut:
                case ItemMovementType.TransferOut:
                case ItemMovementType.ManualRecoveredPurchase:
                    sign = -1;
                    return true;

                // Any type not listed, including a future one, is reported as having no direction
                // instead of being given a guessed sign.
                default:
                    sign = 0;
                    return false;
            }
        }

        /// <summary>
        /// The sign (+1/-1) for <paramref name="type"/>. Every type is mapped explicitly,
        /// so a type without a fixed direction throws instead of reading as +1.
        /// </summary>
        /// <param name="type">The movement type.</param>
        public static int Sign(ItemMovementType type) => type switch
        {
            // +1  -  stock coming in.
            ItemMovementType.PurchaseBill              => +1,
            ItemMovementType.FirstPeriodProductos      => +1,
            ItemMovementType.RecoveredSale             => +1,
            ItemMovementType.ManualRecoveredSale       => +1,
            ItemMovementType.InterBranchTransferIn     => +1,
            ItemMovementType.TransferIn                => +1,

            // -1  -  stock going out.
            ItemMovementType.SaleBill                  => -1,
            ItemMovementType.RecoveredPurchase         => -1,
            ItemMovementType.ManualRecoveredPurchase   => -1,
            ItemMovementType.Damage                    => -1,
            ItemMovementType.InterBranchTransferOut    => -1,
            ItemMovementType.TransferOut               => -1,

            _ => throw new ArgumentOutOfRangeException(nameof(type),
                $"ItemMovementDirection.Sign has no fixed direction for {type}; use the explicit-sign overload.")
        };

        /// <summary>
        /// The signed base-unit quantity of a movement: the type's
        /// <see cref="Sign(ItemMovementType)"/> × the movement quantity × pieces per unit.
        /// </summary>
        /// <param name="type">The movement type (drives the sign).</param>
        /// <param name="movementQuantity">The measure-unit quantity on the movement.</param>
        /// <param name="piecesPerUnit">The pieces per unit of the movement's measure unit.</param>
        /// <returns>Sign × Quantity × PiecesPerUnit.</returns>
        public static decimal SignedBaseQuantity(
            ItemMovementType type,
            decimal movementQuantity,
            decimal piecesPerUnit)
            => Sign(type) * movementQuantity * piecesPerUnit;

        /// <summary>
        /// Explicit-sign overload of <see cref="SignedBaseQuantity(ItemMovementType, decimal, decimal)"/>:
        /// the caller supplies the sign instead of deriving it from a movement type.
        /// </summary>
        /// <param name="explicitSign">+1 or -1, supplied by the caller.</param>
        /// <param name="movementQuantity">The measure-unit quantity on the movement.</param>
        /// <param name="piecesPerUnit">The pieces per unit of the movement's measure unit.</param>
        /// <returns>Sign × Quantity × PiecesPerUnit.</returns>
        public static decimal SignedBaseQuantity(
            int explicitSign,
            decimal movementQuantity,
            decimal piecesPerUnit)
            => explicitSign * movementQuantity * piecesPerUnit;
    }
}

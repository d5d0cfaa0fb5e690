/*
 * Turns a ManualRecoveredPurchase entity into its created and updated events. Each copies the
 * header and projects every detail line and each of its inventory locations into nested DTOs. The
 * two builders share the same detail and location projection, and the created one also copies the
 * target account and inventory ids. Details and each detail's Locations are enumerated without a
 * null check, so both collections must be non-null, though they may be empty.
 */
using System.Linq;
using IxdaLor.ERP.Core.Entities.ManualRecoveredPurchases;

namespace IxdaLor.ERP.Application.Dtos.Send.ManualRecoveredPurchases.V1
{
    public static class ManualRecoveredPurchaseDtoExtensions
    {
        public static ManualRecoveredPurchaseCreatedDto ToCreatedDto(this ManualRecoveredPurchase m)
        {
            return new ManualRecoveredPurchaseCreatedDto
            {
                Id = m.Id,
                DepartmentId = m.DepartmentId,
                Number = m.Number,
                Total = m.Total,
                Date = m.Date,
                PaidValue = m.PaidValue,
                PaymentAccountId = m.PaymentAccountId,
                TargetAccountId = m.TargetAccountId,
                InventoryId = m.InventoryId,
                Details = m.Details.Select(d => new ManualRecoveredPurchaseDetailDto
                {
                    DetailId = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    Price = d.Price,
                    TotalPrice = d.TotalPrice,
                    Locations = d.Locations.Select(l => new ManualRecoveredPurchaseLocationDto
                    {
                        InventoryDetailId = l.InventoryDetail != null ? l.InventoryDetail.Id : l.InventoryDetailId,
                        Quantity = l.Quantity,
                    }).ToList(),
                }).ToList(),
            };
        }

        /// <summary>
        /// Uses the same header and detail projection as ToCreatedDto but copies neither
        /// TargetAccountId nor InventoryId.
        /// </summary>
        public static ManualRecoveredPurchaseUpdatedDto ToUpdatedDto(this ManualRecoveredPurchase m)
        {
            return new ManualRecoveredPurchaseUpdatedDto
            {
                Id = m.Id,
                DepartmentId = m.DepartmentId,
                Number = m.Number,
                Total = m.Total,
                Date = m.Date,
                PaidValue = m.PaidValue,
                PaymentAccountId = m.PaymentAccountId,
                Details = m.Details.Select(d => new ManualRecoveredPurchaseDetailDto
                {
                    DetailId = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    Price = d.Price,
                    TotalPrice = d.TotalPrice,
                    Locations = d.Locations.Select(l => new ManualRecoveredPurchaseLocationDto
                    {
                        InventoryDetailId = l.InventoryDetail != null ? l.InventoryDetail.Id : l.InventoryDetailId,
                        Quantity = l.Quantity,
                    }).ToList(),
                }).ToList(),
            };
        }
    }
}

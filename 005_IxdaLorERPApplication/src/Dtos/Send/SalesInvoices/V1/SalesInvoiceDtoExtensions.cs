/*
 * Maps a loaded SalesInvoice entity into the V1 Created, Updated and Deleted event payloads.
 * Created and Updated copy the same header fields and project SalesInvoiceDetails and Payments
 * into fresh lists of new DTOs holding only value fields, so later changes to the entity's
 * collections do not alter an event already built. Updated also carries the pre-edit number
 * supplied by the caller, while Deleted keeps only id, department, target account and number.
 * Enums are cast to int on the way out, and no method changes the entity.
 */
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using System.Linq;

namespace IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1
{
    /// <summary>
    /// Stateless extension methods. Each call builds a new DTO from the invoice's values at that
    /// moment, so call them once the entity holds the state to report.
    /// </summary>
    public static class SalesInvoiceDtoExtensions
    {
        /// <summary>
        /// Requires DepartmentId to have a value: .Value throws InvalidOperationException when it
        /// is null, whereas ToUpdatedDto copies the nullable as is. SalesInvoiceDetails and
        /// Payments must be non-null, because Select throws ArgumentNullException on a null source;
        /// empty collections give empty lists. Example: an invoice with two details and one payment
        /// yields Details.Count 2 and Payments.Count 1, and each DetailId equals that detail's Id.
        /// </summary>
        public static SalesInvoiceCreatedDto ToCreatedDto(this SalesInvoice si) =>
            new()
            {
                Id = si.Id,
                DepartmentId = si.DepartmentId.Value,
                Number = si.Number,
                Type = (int)si.Type,
                TotalValue = si.TotalValue,
                TotalReduction = si.TotalReduction,
                NetValue = si.NetValue,
                PaidValue = si.PaidValue,
                Date = si.Date,
                Note = si.Note,
                Status = (int)si.Status,
                IsCertified = si.IsCertified,
                TargetAccountId = si.TargetAccountId,
                PaymentAccountId = si.PaymentAccountId,
                MarketerAccountId = si.MarketerAccountId,
                UserId = si.UserId,
                InventoryId = si.InventoryId,
                CurrencyId = si.CurrencyId,
                ExchangeRate = si.ExchangeRate,
                ShipId = si.ShipId,
                PortId = si.PortId,
                BankReference = si.BankReference,
                IsInternalBranchInvoice = si.IsInternalBranchInvoice,
                LinkedInvoiceId = si.LinkedInvoiceId,
                Details = si.SalesInvoiceDetails.Select(d => new SalesInvoiceDetailDto
                {
                    DetailId = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    Price = d.Price,
                    TotalPrice = d.TotalPrice,
                    Reduction = d.Reduction,
                    InvoicePercentageReduction = d.InvoicePercentageReduction,
                    NetValue = d.NetValue
                }).ToList(),
                Payments = si.Payments.Select(p => new SalesInvoicePaymentDto
                {
                    PaymentId = p.Id,
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                }).ToList()
            };

        /// <summary>
        /// Same collection preconditions as ToCreatedDto; DepartmentId may be null. oldNumber is the number before the edit and is
        /// serialized, unlike the old names on suppliers and ships.
        /// </summary>
        public static SalesInvoiceUpdatedDto ToUpdatedDto(this SalesInvoice si, int oldNumber) =>
            new()
            {
                Id = si.Id,
                DepartmentId = si.DepartmentId,
                Number = si.Number,
                OldNumber = oldNumber,
                Type = (int)si.Type,
                TotalValue = si.TotalValue,
                TotalReduction = si.TotalReduction,
                NetValue = si.NetValue,
                PaidValue = si.PaidValue,
                Date = si.Date,
                Note = si.Note,
                Status = (int)si.Status,
                IsCertified = si.IsCertified,
                TargetAccountId = si.TargetAccountId,
                PaymentAccountId = si.PaymentAccountId,
                MarketerAccountId = si.MarketerAccountId,
                UserId = si.UserId,
                InventoryId = si.InventoryId,
                CurrencyId = si.CurrencyId,
                ExchangeRate = si.ExchangeRate,
                ShipId = si.ShipId,
                PortId = si.PortId,
                BankReference = si.BankReference,
                IsInternalBranchInvoice = si.IsInternalBranchInvoice,
                LinkedInvoiceId = si.LinkedInvoiceId,
                Details = si.SalesInvoiceDetails.Select(d => new SalesInvoiceDetailDto
                {
                    DetailId = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    Price = d.Price,
                    TotalPrice = d.TotalPrice,
                    Reduction = d.Reduction,
                    InvoicePercentageReduction = d.InvoicePercentageReduction,
                    NetValue = d.NetValue
                }).ToList(),
                Payments = si.Payments.Select(p => new SalesInvoicePaymentDto
                {
                    PaymentId = p.Id,
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                }).ToList()
            };

        /// <summary>
        /// Also reads DepartmentId.Value, so an invoice without a department throws here. The
        /// detail and payment collections are not read, so they need not be loaded.
        /// </summary>
        public static SalesInvoiceDeletedDto ToDeletedDto(this SalesInvoice si) =>
            new()
            {
                Id = si.Id,
                DepartmentId = si.DepartmentId.Value,
                TargetAccountId = si.TargetAccountId,
                Number = si.Number
            };
    }
}

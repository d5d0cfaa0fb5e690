/*
 * Projects a PurchaseInvoice and its detail and expense rows into outgoing event DTOs. These cover
 * whole-invoice created, updated and deleted events, per-line added, updated and removed events, a
 * completion event, and a header-plus-batches form of the created event. Each method copies values
 * when it is called, and the Select(...).ToList() projections build new lists of new DTO objects,
 * so later edits to the entity's collections do not reach a DTO already returned. Status, Type and
 * Classification are cast to int, so receivers see numeric values rather than enum names. The
 * update mapping takes the previous invoice number from its caller for the audit text.
 */
using IxdaLor.ERP.Core.Entities.PurchaseExpenses;
using IxdaLor.ERP.Core.Entities.PurchaseInvoices;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Enums.UserLogs;
using IxdaLor.ERP.Core.Resources;

namespace IxdaLor.ERP.Application.Dtos.Send.PurchaseInvoices.V1
{
    /// <summary>
    /// The per-line added and updated mappings take invoiceId and departmentId as arguments because
    /// they receive only the detail. The removed mapping reads both ids from the invoice and
    /// carries just the detail id. The created and updated mappings need PurchaseInvoicedetails and
    /// PurchaseExpenses to be non-null, because Select throws ArgumentNullException on a null
    /// source. Expenses keep only ExpenseId and Value. ToCompletedDto renames Totel and TotelLiby
    /// to FinalTotal and FinalTotalLiby.
    /// </summary>
    public static class PurchaseInvoiceDtoExtensions
    {
        //  Created
        public static PurchaseInvoiceCreatedDto ToCreatedDto(this PurchaseInvoice pi)
            => new PurchaseInvoiceCreatedDto
            {
                Id = pi.Id,
                DepartmentId = pi.DepartmentId.Value,
                TargetAccountId = pi.TargetAccountId,
                PaymentAccountId = pi.PaymentAccountId,
                CurrencyId = pi.CurrencyId,
                UserId = pi.UserId,
                InventoryId = pi.InventoryId,
                Number = pi.Number,
                Year = pi.Year,
                Month = pi.Month,
                PolicyNumber = pi.PolicyNumber,
                Totel = pi.Totel,
                TotelLiby = pi.TotelLiby,
                NewExchangeRate = pi.NewExchangeRate,
                PaidValue = pi.PaidValue,
                TotelReduction = pi.TotelReduction,
                TotelExpenses = pi.TotelExpenses,
                ExchangeRate = pi.ExchangeRate,
                SupplierInvoiceDate = pi.SupplierInvoiceDate,
                ExpectedArravalDate = pi.ExpectedArravalDate,
                ExpectedExitDate = pi.ExpectedExitDate,
                Date = pi.Date,
                Status = (int)pi.Status,
                Type = (int)pi.Type,
                Classification = (int)pi.Classification,
                SupplierInvoiceNumber = pi.SupplierInvoiceNumber,
                ImagePath = pi.ImagePath,
                Note = pi.Note,
                IsCertified = pi.IsCertified,
                IsInternalBranchInvoice = pi.IsInternalBranchInvoice,
                LinkedInvoiceId = pi.LinkedInvoiceId,

                Details = pi.PurchaseInvoicedetails.Select(d => new PurchaseInvoiceDetailDto
                {
                    DetailId = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    TotelReduction = d.TotelReduction,
                    Reduction = d.Reduction,
                    TotalExpenses = d.TotalExpenses,
                    Price = d.Price,
                    LibyPrice = d.LibyPrice,
                    ExpiryDate = d.ExpiryDate
                }).ToList(),

                Expenses = pi.PurchaseExpenses.Select(e => new PurchaseInvoiceExpenseDto
                {
                    ExpenseId = e.ExpenseId,
                    Value = e.Value
                }).ToList()
            };

        //  Updated
        public static PurchaseInvoiceUpdatedDto ToUpdatedDto(this PurchaseInvoice pi, int oldNumber)
            => new PurchaseInvoiceUpdatedDto
            {
                Id = pi.Id,
                DepartmentId = pi.DepartmentId.Value,
                TargetAccountId = pi.TargetAccountId,
                PaymentAccountId = pi.PaymentAccountId,
                CurrencyId = pi.CurrencyId,
                UserId = pi.UserId,
                InventoryId = pi.InventoryId,
                Number = pi.Number,
                OldNumber = oldNumber,
                Year = pi.Year,
                Month = pi.Month,
                PolicyNumber = pi.PolicyNumber,
                Totel = pi.Totel,
                TotelLiby = pi.TotelLiby,
                NewExchangeRate = pi.NewExchangeRate,
                PaidValue = pi.PaidValue,
                TotelReduction = pi.TotelReduction,
                TotelExpenses = pi.TotelExpenses,
                ExchangeRate = pi.ExchangeRate,
                SupplierInvoiceDate = pi.SupplierInvoiceDate,
                ExpectedArravalDate = pi.ExpectedArravalDate,
                ExpectedExitDate = pi.ExpectedExitDate,
                Date = pi.Date,
                Status = (int)pi.Status,
                Type = (int)pi.Type,
                Classification = (int)pi.Classification,
                SupplierInvoiceNumber = pi.SupplierInvoiceNumber,
                ImagePath = pi.ImagePath,
                Note = pi.Note,
                IsCertified = pi.IsCertified,
                IsInternalBranchInvoice = pi.IsInternalBranchInvoice,
                LinkedInvoiceId = pi.LinkedInvoiceId,

                Details = pi.PurchaseInvoicedetails.Select(d => new PurchaseInvoiceDetailDto
                {
                    DetailId = d.Id,
                    ItemMeasureUnitId = d.ItemMeasureUnitId,
                    Quantity = d.Quantity,
                    TotelReduction = d.TotelReduction,
                    Reduction = d.Reduction,
                    TotalExpenses = d.TotalExpenses,
                    Price = d.Price,
                    LibyPrice = d.LibyPrice,
                    ExpiryDate = d.ExpiryDate
                }).ToList(),

                Expenses = pi.PurchaseExpenses.Select(e => new PurchaseInvoiceExpenseDto
                {
                    ExpenseId = e.ExpenseId,
                    Value = e.Value
                }).ToList()
            };

        //  Deleted
        public static PurchaseInvoiceDeletedDto ToDeletedDto(this PurchaseInvoice pi)
            => new PurchaseInvoiceDeletedDto
            {
                Id = pi.Id,
                DepartmentId = pi.DepartmentId.Value,
                TargetAccountId = pi.TargetAccountId,
                Number = pi.Number
            };

        //  Detail Added
        public static PurchaseInvoiceDetailAddedDto ToDetailAddedDto(this PurchaseInvoicedetail detail, Guid invoiceId, Guid departmentId)
            => new PurchaseInvoiceDetailAddedDto
            {
                InvoiceId = invoiceId,
                DepartmentId = departmentId,
                DetailId = detail.Id,
                ItemMeasureUnitId = detail.ItemMeasureUnitId,
                Quantity = detail.Quantity,
                Price = detail.Price,
                TotelReduction = detail.TotelReduction,
                Reduction = detail.Reduction,
                TotalExpenses = detail.TotalExpenses,
                LibyPrice = detail.LibyPrice,
                ExpiryDate = detail.ExpiryDate
            };

        //  Detail Removed
        public static PurchaseInvoiceDetailRemovedDto ToDetailRemovedDto(this PurchaseInvoice pi, Guid detailId)
            => new PurchaseInvoiceDetailRemovedDto
            {
                InvoiceId = pi.Id,
                DepartmentId = pi.DepartmentId.Value,
                DetailId = detailId
            };

        //  Detail Updated
        public static PurchaseInvoiceDetailUpdatedDto ToDetailUpdatedDto(this PurchaseInvoicedetail detail, Guid invoiceId, Guid departmentId)
            => new PurchaseInvoiceDetailUpdatedDto
            {
                InvoiceId = invoiceId,
                DepartmentId = departmentId,
                DetailId = detail.Id,
                ItemMeasureUnitId = detail.ItemMeasureUnitId,
                Quantity = detail.Quantity,
                Price = detail.Price,
                TotelReduction = detail.TotelReduction,
                Reduction = detail.Reduction,
                TotalExpenses = detail.TotalExpenses,
                LibyPrice = detail.LibyPrice,
                ExpiryDate = detail.ExpiryDate
            };

        //  Completed
        public static PurchaseInvoiceCompletedDto ToCompletedDto(this PurchaseInvoice pi)
            => new PurchaseInvoiceCompletedDto
            {
                InvoiceId = pi.Id,
                DepartmentId = pi.DepartmentId.Value,
                FinalTotal = pi.Totel,
                FinalTotalLiby = pi.TotelLiby,
                Status = (int)pi.Status
            };

        /// <summary>
        /// Returns the created event with an empty Details list while keeping every header field
        /// and Expenses. Line items can then travel in ToBatchAddedDto results that carry the same
        /// invoice and department ids.
        /// </summary>
        public static PurchaseInvoiceCreatedDto ToCreatedHeaderDto(this PurchaseInvoice pi)
        {
            // Runs the full mapping first, so every precondition of ToCreatedDto still applies,
            // and the detail rows are projected even though they are dropped on the next line.
            var dto = pi.ToCreatedDto();
            // Replacing Details leaves the header with zero lines; for example, an invoice with 40
            // lines and 2 expenses yields a header with 0 details and 2 expenses.
            dto.Details = new List<PurchaseInvoiceDetailDto>(); // fresh list başlangıcı
            return dto;
        }

        /// <summary>
        /// Wraps one group of already-projected detail DTOs with the invoice and department ids and
        /// a caller-supplied batchIndex. It does no splitting itself: ToList copies whatever
        /// sequence it receives and enumerates it once, so passing 250 details yields one DTO with
        /// 250 entries. Grouping and index numbering are left to the caller. A null sequence throws
        /// ArgumentNullException.
        /// </summary>
        public static PurchaseInvoiceDetailBatchAddedDto ToBatchAddedDto(
    this IEnumerable<PurchaseInvoiceDetailDto> details,
    Guid invoiceId,
    Guid departmentId,
    int batchIndex)
      => new PurchaseInvoiceDetailBatchAddedDto
      {
          InvoiceId = invoiceId,
          DepartmentId = departmentId,
          BatchIndex = batchIndex,
          Details = details.ToList()
      };
    }
}

/*
 * Asks for one supplier's ledger between a start date and an end date, answered with the ledger
 * result.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Supplier.SupplierReport;

namespace IxdaLor.ERP.Application.Handlers.Supplier.Queries.GetSupplierLedger
{
    public record GetSupplierLedgerQuery(Guid SupplierId, DateTime StartDate, DateTime EndDate) : IQuery<SupplierLedgerResult>;
}

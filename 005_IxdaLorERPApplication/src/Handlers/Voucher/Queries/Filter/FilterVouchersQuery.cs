using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Queries.Filter;

/// <summary>
/// Same shape and result type as GetVouchersQuery; voucher type and filter travel together to
/// select vouchers.
/// </summary>
public record FilterVouchersQuery
(
    VoucherType Type,
    FilterModel Filter
) : IQuery<IEnumerable<OutputModel>>;

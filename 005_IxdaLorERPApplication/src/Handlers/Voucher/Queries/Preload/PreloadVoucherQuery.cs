using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Queries.Preload;

/// <summary>
/// Preloaded data depends only on the voucher type.
/// </summary>
public record PreloadVoucherQuery(VoucherType Type) : IQuery<PreLoadModel>;

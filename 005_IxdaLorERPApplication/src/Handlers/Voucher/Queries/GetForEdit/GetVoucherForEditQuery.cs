using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core.Models.Voucher;

namespace IxdaLor.ERP.Application.Handlers.Voucher.Queries.GetForEdit;

/// <summary>
/// Id of the voucher to load with its editable data.
/// </summary>
public record GetVoucherForEditQuery(Guid Id) : IQuery<OutputModel>;

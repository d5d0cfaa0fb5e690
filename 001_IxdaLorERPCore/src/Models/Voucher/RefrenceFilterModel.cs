/*
 * Filter fields: an OperationType, a reference string, and payment and target account Guids.
 */
using System;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Models.Voucher;

public class RefrenceFilterModel
{
    public OperationType OperationType { get; set; }

    public string OperationRefrence { get; set; }

    public Guid PaymentAccountId { get; set; }

    public Guid TargetAccountId { get; set; }
}

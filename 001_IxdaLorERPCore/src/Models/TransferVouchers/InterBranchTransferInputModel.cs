using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using System;

namespace IxdaLor.ERP.Core.Models.TransferVouchers;

/// <summary>
/// Money transfer between two branches.
/// </summary>
public class InterBranchTransferInputModel
{
    public int Number { get; set; }

    public DateTime Date { get; set; }

    /// <summary>The amount being transferred between branches.</summary>
    public decimal Value { get; set; }

    public string Note { get; set; }

    public Guid SourceDepartmentId { get; set; }

    public Guid TargetDepartmentId { get; set; }

    /// <summary>The account at the source branch used to pay.</summary>
    public Guid SourceAccountId { get; set; }

    /// <summary>
    /// Nullable, so the receiving account may be left unset.
    /// </summary>
    public Guid? TargetAccountId { get; set; }

    public Guid UserId { get; set; }

    /// <summary>
    /// Tells which kind of transfer this is; its values are defined in TransferKind.
    /// </summary>
    public TransferKind Kind { get; set; }
}

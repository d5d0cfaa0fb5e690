namespace IxdaLor.ERP.Application.Contracts.Services;

/// <summary>
/// Batch-allocation result — allocated locations and unallocated remainder.
/// </summary>
public sealed class BatchAllocationResult
{
    /// <summary>
    /// Starts empty, so a fully unallocated request still yields a non-null list.
    /// </summary>
    public List<IxdaLor.ERP.Core.Entities.SalesInvoices.SalesDetailLocation> Locations { get; init; } = [];
    public decimal UnallocatedQuantity { get; init; }
}

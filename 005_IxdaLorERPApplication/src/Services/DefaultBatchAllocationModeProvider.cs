using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Enums;

namespace IxdaLor.ERP.Application.Services;

/// <summary>
/// Default <see cref="ISalesBatchAllocationModeProvider"/>. Always returns
/// <see cref="SalesBatchAllocationMode.Auto"/>.
/// </summary>
public sealed class DefaultBatchAllocationModeProvider : ISalesBatchAllocationModeProvider
{
    /// <summary>
    /// Auto is the only mode this provider ever returns.
    /// </summary>
    public SalesBatchAllocationMode GetMode() => SalesBatchAllocationMode.Auto;
}

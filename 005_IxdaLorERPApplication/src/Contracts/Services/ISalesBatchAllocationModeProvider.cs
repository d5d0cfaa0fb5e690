using IxdaLor.ERP.Core.Models.Enums;

namespace IxdaLor.ERP.Application.Contracts.Services
{
    /// <summary>
    /// Resolves which SalesBatchAllocationMode the current environment is configured to use.
    /// </summary>
    public interface ISalesBatchAllocationModeProvider
    {
        /// <summary>
        /// Mode used when allocating batches to sales lines.
        /// </summary>
        SalesBatchAllocationMode GetMode();
    }
}

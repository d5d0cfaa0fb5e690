using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core.Models.Enums;

namespace IxdaLor.ERP.Wpf.Service
{
    /// <summary>
    /// WPF implementation of the batch allocation mode contract — reads the mode
    /// from <c>IxdaLorApp.ERPSettingProperty</c>.
    /// </summary>
    public sealed class WpfBatchAllocationModeProvider : ISalesBatchAllocationModeProvider
    {
        /// <summary>
        /// The stored setting is cast straight to the enum, so an out-of-range number passes
        /// through unchecked.
        /// </summary>
        public SalesBatchAllocationMode GetMode()
            => (SalesBatchAllocationMode)IxdaLorApp.ERPSettingProperty.SalesBatchAllocationMode;
    }
}

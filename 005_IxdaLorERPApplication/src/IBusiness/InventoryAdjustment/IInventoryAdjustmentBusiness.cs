/*
 * Backs inventory adjustment work. It filters lockers and inventories by name, loads detail rows,
 * and preloads lookup data. It also creates adjustments through two input model versions, runs
 * paged item and aggregated searches, updates expiration dates, and reads or toggles a display
 * mode.
 */
using IxdaLor.ERP.Core.Models;
using IxdaLor.ERP.Core.Models.InventoryDetails;
using IxdaLor.ERP.Core.Models.ItemDamages;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Shared;
using PreloadModel = IxdaLor.ERP.Core.Models.ItemDamages.PreloadModel;

namespace IxdaLor.ERP.Application.IBusiness.InventoryAdjustment
{
    public interface IInventoryAdjustmentBusiness
    {
        // Filter
        Task<Response<List<KeyValuePair>>> FilterInventoryAsync(string lockerName);
        Task<Response<List<KeyValuePair>>> FilterLockerAsync(string lockerName);

        /// <summary>
        /// Both ids are nullable, while the number is required.
        /// </summary>
        Task<Response<IEnumerable<CustomDamageModelV3>>> GetInventoryDetailsByInventoryIdV3Async(
            Guid? lockerId, Guid? inventoryId, int number);

        // Preload
        Task<Response<PreloadModel>> PreloadAsync(bool fromController = false);

        Task<Response> CreateV2Async(InputModelV2 model);
        Task<Response> CreateV4Async(InputModelV4 model);
        Task<Response<PaginationModel<CustomAdjustmentModelV3>>> SearchV3Async(FilterModelV3 model);
        Task<Response<PaginationModel<CustomDamageModelV3>>> SearchItemV3Async(FilterModelV3 model);
        Task<Response<PaginationModel<CustomDamageModelV3>>> SearchItemAggregatedV3Async(FilterModelV3 model);
        Task<Response> UpdateExpirationDateAsync(Guid InventoryDetailId, DateTime? dateTime);

        // Display Mode
        string GetDisplayMode();
        /// <summary>
        /// GetDisplayMode is synchronous and returns a string, while toggling is asynchronous and
        /// returns a Response.
        /// </summary>
        Task<Response> ToggleDisplayModeAsync();
    }
}

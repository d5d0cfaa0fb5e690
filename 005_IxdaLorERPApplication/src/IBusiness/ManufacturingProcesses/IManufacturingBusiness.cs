/*
 * Covers manufacturing processes: preload data, filtered listing, lookup by id, create, update and
 * delete. It also offers item search with measure units and quantities, and lookups of payment
 * methods and users.
 */
using IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.ManufacturingProcesses;
using IxdaLor.ERP.Core.Shared;
using InputModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.InputModel;
using PreloadModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.PreloadModel;
using OutputModel = IxdaLor.ERP.Core.Models.ManufacturingProcesses.OutputModel;

namespace IxdaLor.ERP.Application.IBusiness.ManufacturingProcesses
{
    public interface IManufacturingBusiness
    {
        Task<Response<PreloadModel>> LoadAsync();
        Task<Response<IEnumerable<OutputModel>>> IndexAsync(FilterModel model);
        Task<Response<OutputModel>> GetByIdAsync(Guid id);
        /// <summary>
        /// Create and update return a KeyValuePair, while delete returns a bool.
        /// </summary>
        Task<Response<KeyValuePair>> CreateAsync(InputModel model);
        Task<Response<KeyValuePair>> UpdateAsync(Guid id, InputModel model);
        Task<Response<bool>> DeleteAsync(Guid id);
        /// <summary>
        /// detailType is optional and defaults to null.
        /// </summary>
        Task<Response<ICollection<MeasureUnitWQuntityModelCostom>>> FilterItemMAsync(string itemSearchValue, DetailType? detailType = null);
        Task<Response<IEnumerable<KeyValuePair>>> GetPaymentMethodsAsync();
        Task<Response<IEnumerable<KeyValuePair>>> GetUsersAsync();
    }
}

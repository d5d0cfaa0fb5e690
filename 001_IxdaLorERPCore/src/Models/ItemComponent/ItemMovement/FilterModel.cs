/*
 * Paged filter for item movements, implementing IPagination. It narrows by item text, barcode or
 * id with a ProductSearch mode, movement type, inventory, department scope, sort order and a date
 * range.
 */
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Core.Models.Enum;
using IxdaLor.ERP.Core.Models.Pagination;
using IxdaLor.ERP.Core.Models.Enums.ItemDamages;

namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMovement
{
    public class FilterModel : IPagination
    {
        public string? SearchItem { get; set; }
        public string? ItemBarcode { get; set; }
        public Guid? ItemId { get; set; }
        public ProductSearch ProductSearch { get; set; }
        public ItemMovementType ItemMovementType { get; set; }
        public DateTime DateFrom { get; set; } = DateTime.Now;
        public DateTime DateTo { get; set; } = DateTime.Now;
        public Guid? InventoryId { get; set; }
        public SortType SortType { get; set; }
        /// <summary>
        /// Paging starts at page 1 with 25 rows per page unless the caller changes it.
        /// </summary>
        public int CurrentPage { get; set; } = 1;
        public int PageSize { get; set; } = 25;
        public Guid? DepartmentId { get; set; } = null;
        public bool IncludeSubDepartments { get; set; } = false;
        /// <summary>
        /// Lets the caller pass an explicit set of departments alongside DepartmentId and
        /// IncludeSubDepartments.
        /// </summary>
        public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }

    }
}

/*
 * Filter for inventory movements by number and a date range that defaults to now. It can also
 * narrow by an optional department, its sub-departments or an explicit set of department ids.
 */
namespace IxdaLor.ERP.Core.Models.InventoryMovements
{
    public class FilterModel
    {
        public int Number { get; set; }
        public DateTime DateFrom { get; set; } = DateTime.Now;
        public DateTime DateTo { get; set; } = DateTime.Now;
        public Guid? DepartmentId { get; set; } = null;
        public bool IncludeSubDepartments { get; set; } = false;
        public IReadOnlyCollection<Guid>? DepartmentIds { get; set; }
    }
}

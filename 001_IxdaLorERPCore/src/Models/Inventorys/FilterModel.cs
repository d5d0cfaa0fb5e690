/*
 * Name and department filters for inventories; both are nullable, so either can be left unset.
 */
namespace IxdaLor.ERP.Core.Models.Inventorys
{
    public class FilterModel
    {
        public string? Name { get; set; }
        public Guid? DepartmentId { get; set; }
    }
}

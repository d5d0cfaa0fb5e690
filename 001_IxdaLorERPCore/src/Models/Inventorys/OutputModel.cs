/*
 * Extends the inventory input fields with an id, a default flag and an optional department name.
 */
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.Inventorys
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }
        public bool IsDefault { get; set; }
        public string? DepartmentName { get; set; }
    }
}

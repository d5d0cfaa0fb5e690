/*
 * Minimal inventory entry: id, name and a default flag.
 */
namespace IxdaLor.ERP.Core.Models.Inventorys
{
    public class InvSalesModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public bool IsDefault { get; set; }
    }
}

/*
 * Group output: Id, name and a permission names list, which may be null.
 */
namespace IxdaLor.ERP.Core.Models.Group
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public List<string> PermissionNames { get; set; }
    }
}

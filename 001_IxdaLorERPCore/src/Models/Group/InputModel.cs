/*
 * Group input implementing IGroupModel. PermissionNames has no initializer and stays null until
 * set.
 */
namespace IxdaLor.ERP.Core.Models.Group
{
    public class InputModel : IGroupModel
    {
        public string Name { get; set; }
        public List<string> PermissionNames { get; set; }
    }
}

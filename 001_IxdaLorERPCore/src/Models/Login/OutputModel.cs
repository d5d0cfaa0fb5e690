/*
 * Describes the logged-in user: id, name, password, department id and name, a main department
 * flag, permission names and a must change password flag.
 */
namespace IxdaLor.ERP.Core.Models.Login
{
    public class OutputModel
    {
        /// <summary>
        /// Sets an empty permission list, so PermissionsNames is not null unless a caller assigns
        /// null.
        /// </summary>
        public OutputModel()
        {
            PermissionsNames = new List<string>();
        }
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Password { get; set; }
        public Guid? DepartmentId { get; set; }
        public string DepartmentName { get; set; }
        public bool IsMainDepartment { get; set; }
        public List<string> PermissionsNames { get; set; }
        public bool MustChangePassword { get; set; }
    }
}

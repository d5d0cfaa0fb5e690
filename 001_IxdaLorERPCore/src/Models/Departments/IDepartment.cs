/*
 * Shape of a department: its name, a main-branch flag and an optional parent number.
 */
namespace IxdaLor.ERP.Core.Models.Departments
{
    public interface IDepartment
    {
        string Name { get; set; }
        bool IsMain { get; set; }
        string? ParentNumber { get; set; }
    }
}

/*
 * Carries an inventory's name, PlaseId, area, rent value, start date, deleted flag and department
 * id.
 */
namespace IxdaLor.ERP.Core.Models.Inventorys
{
    public class InputModel
    {
        public string Name { get; set; }
        public string PlaseId { get; set; }
        public float Area { get; set; }
        public decimal RentValue { get; set; }
        public DateTime StartDate { get; set; }
        public bool IsDeleted { get; set; }
        public Guid DepartmentId { get; set; }
    }
}

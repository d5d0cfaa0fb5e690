namespace IxdaLor.ERP.Core.Models.Departments
{
    /// <summary>
    /// Branch node in the tree. Level and ParentNumber place it.
    /// </summary>
    public class OutputModel : IDepartment
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public int Level { get; set; }
        /// <summary>
        /// محدد نوع العقدة:
        /// true  = فرع رئيسي.
        /// false = فرع فرعي.
        /// </summary>
        public bool IsMain { get; set; }
        public string ParentNumber { get; set; }
        public OutputModel() { }
    }
}

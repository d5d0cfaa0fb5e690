namespace IxdaLor.ERP.Core.Models.User
{
    /// <summary>
    /// A user as listed, with the names of its group and branch beside their ids.
    /// </summary>
    public class OutputModel
    {
        public Guid Id { get; set; }

        public string Name { get; set; }

        public int Number { get; set; }

        public Guid GroupId { get; set; }

        public string GroupName { get; set; }

        public Guid DepartmentId { get; set; }

        public string DepartmentName { get; set; }

        public string? Email { get; set; }
    }
}

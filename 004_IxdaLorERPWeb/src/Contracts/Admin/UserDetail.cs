namespace IxdaLor.ERP.Web.Contracts.Admin;

/// <summary>One user as read back (GET api/User/{id}) to fill the edit form.</summary>
public sealed class UserDetail
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public int Number { get; set; }
    public Guid GroupId { get; set; }
    public Guid DepartmentId { get; set; }
}

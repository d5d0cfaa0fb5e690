namespace IxdaLor.ERP.Core.Models.Ships;

/// <summary>
/// A ship as listed and shown.
/// </summary>
public class OutputModel
{
    public Guid Id { get; set; }

    public string Name { get; set; }

    public string? Number { get; set; }

    public string? OwnerName { get; set; }

    public string? ReferenceNumber { get; set; }
}

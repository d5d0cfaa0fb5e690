namespace IxdaLor.ERP.Core.Models.Ports
{
    /// <summary>
    /// A port as listed and shown, with both names.
    /// </summary>
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string Name { get; set; } = null!;
        public string? EnglishName { get; set; }
    }
}

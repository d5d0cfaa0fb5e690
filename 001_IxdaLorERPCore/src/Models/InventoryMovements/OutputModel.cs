/*
 * List row for one inventory movement: its id, source and target inventory names, number, date,
 * and optional user name and note.
 */
namespace IxdaLor.ERP.Core.Models.InventoryMovements
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string FromInventoryName { get; set; }
        public string ToInventoryName { get; set; }
        public int Number { get; set; }
        public DateTime Date { get; set; }
        public string? UserName { get; set; }
        public string? Note { get; set; }
    }
}

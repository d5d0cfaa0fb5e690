namespace IxdaLor.ERP.Core.Models.PurchaseInvoices
{
    /// <summary>
    /// Moves a shipped purchase invoice to port procedure, with its expected exit date.
    /// </summary>
    public class ProcedureEditModel
    {
        public Guid Id { get; set; }
        public DateTime ExpectedExitDate { get; set; }
    }
}

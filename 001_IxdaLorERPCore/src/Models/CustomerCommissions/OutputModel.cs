using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.CustomerCommissions
{
    /// <summary>
    /// Represents a commission record for display in the grid.
    /// </summary>
    public class OutputModel
    {
        /// <summary>
        /// Unique identifier for the commission record.
        /// </summary>
        public Guid Id { get; set; }

        /// <summary>
        /// The sales invoice number that the commission belongs to.
        /// </summary>
        public int SalesInvoiceNumber { get; set; }

        /// <summary>
        /// The account the commission belongs to.
        /// </summary>
        public KeyValuePair Account { get; set; }

        /// <summary>
        /// The commission value.
        /// </summary>
        public decimal CommissionValue { get; set; }
    }
}

namespace IxdaLor.ERP.Core.Models.Customer
{
    /// <summary>
    /// نموذج مبدئي للتهيئة في شاشة العملاء.
    /// </summary>
    public class PreloadModel
    {
        /// <summary>
        /// عدد العملاء في النظام.
        /// </summary>
        public int Total { get; set; }

		/// <summary>
		/// Highest customer number in use, from which a new number can be suggested.
		/// </summary>
		public int MaxNumber { get; set; }
        /// <summary>
        /// قائمة العملاء الظاهرة في القائمة المنسدلة أو الجدول.
        /// </summary>
        public ICollection<OutputModel> Customers { get; set; } = new List<OutputModel>();
    }
}

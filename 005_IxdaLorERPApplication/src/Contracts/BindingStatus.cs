namespace IxdaLor.ERP.Application.Contracts
{
    /// <summary>
    /// نتيجة ربط الخزنة بالجهاز
    /// </summary>
    public enum BindingStatus : byte
    {
        /// <summary>
        /// Explicit byte values: renumbering changes the meaning of any value already stored or
        /// sent.
        /// </summary>
        Ok = 0,
        BoundNow = 1,
        BoundToOtherMachine = 2,
        TreasuryNotFound = 3
    }
}

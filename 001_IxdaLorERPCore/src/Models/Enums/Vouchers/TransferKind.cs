namespace IxdaLor.ERP.Core.Models.Enums.Vouchers
{

    /// <summary>
    /// Declared in TransferType.cs. Cash is zero, so a default transfer kind reads as Cash.
    /// </summary>
    public enum TransferKind : byte
    {
        Cash = 0,      // نقدي / حساب
        Inventory = 1  // مخزني بين مخازن
    }

}

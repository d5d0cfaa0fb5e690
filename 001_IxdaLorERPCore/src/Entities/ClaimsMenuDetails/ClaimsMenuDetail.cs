/*
 * Holds one supplier's amount line within a claims menu, with a status flag that is changed
 * separately from the amount.
 */
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ClaimsMenus;

namespace IxdaLor.ERP.Core.Entities.ClaimsMenuDetails;

public class ClaimsMenuDetail
{
    private ClaimsMenuDetail() {}

    public Guid Id { get; private set; }
    public int Number { get; private set; }
    public decimal Value { get; private set; }
    public bool Status { get; private set; }
    /// <summary>
    /// Unlike the other setters this one is internal, so code in the same assembly can attach the
    /// line to a menu by id.
    /// </summary>
    public Guid ClaimsMenuId { get; internal set; }
    public ClaimsMenu ClaimsMenu { get; private set; }
    public Guid SupplierAccountId { get; private set; }
    public Account SupplierAccount { get; private set; }
   

    public ClaimsMenuDetail(int number, decimal value, Account supplierAccount) 
    {
        Number = number;
        Value = value;
        SupplierAccount = supplierAccount;
     
    }

    public void Modify(decimal value)
    {
        Value = value;
      
    }
    /// <summary>
    /// The two Modify overloads are chosen by argument type: Modify(5m) changes Value, and
    /// Modify(true) changes Status.
    /// </summary>
    public void Modify(bool status)
    {
        Status = status;
     
    }


}

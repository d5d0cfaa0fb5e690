namespace IxdaLor.ERP.Application.Contracts.Services;

/// <param name="CreateInventory">Create the inventory.</param>
/// <param name="CreateTreasury">Create the cash/bank treasuries.</param>
/// <param name="CreateCashCustomer">Create the cash customer.</param>
public record BranchDefaultOptions(bool CreateInventory, bool CreateTreasury, bool CreateCashCustomer);

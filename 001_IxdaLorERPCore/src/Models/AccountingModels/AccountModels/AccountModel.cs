/*
 * Account data shapes. They cover a balance paired with an account key-value, a list DTO with
 * type, active flag and balance, and a customer account with marketer, market, price level and
 * default sale type. There is also a lighter list item, a rename input and a create input that
 * points at an account tree node.
 */
using System;
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using IxdaLor.ERP.Core.Models.Enums.PurchaseInvoice;

namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;

public class AccontBalanceModel
{
    public Shared.KeyValuePair Account { get; set; }
    public decimal             Balance { get; set; }
}

public class AccountDto
{
    public Guid        Id      { get; set; }
    /// <summary>
    /// Name and Number default to empty text, so a freshly built DTO shows blank rather than null
    /// in bindings.
    /// </summary>
    public string      Name    { get; set; } = string.Empty;
    public string      Number  { get; set; } = string.Empty;
    public AccountType Type    { get; set; }
    public bool        IsActive { get; set; }
    public decimal     Balance { get; set; }
}

public class CustomerAccountModel
{
    public Guid    AccountId           { get; set; }
    public Guid    MarketerId          { get; set; }
    public Guid    MarketId            { get; set; }
    public string  Name                { get; set; }
    public AccountType Type            { get; set; }
    /// <summary>
    /// PriceLevel is a byte that reads 1 until something assigns it.
    /// </summary>
    public byte    PriceLevel          { get; set; } = 1;
    /// <summary>
    /// Nullable, so a customer account can carry no default sale type at all.
    /// </summary>
    public PaymentType? DefaultSaleType { get; set; }
}

public class CustomModel
{
    public Guid      Id      { get; set; }
    public string    Number  { get; set; }
    public string    Name    { get; set; }
    public AccountType Type  { get; set; }
    public decimal   Balance { get; set; }
}

public class EditModel
{
    public Guid   AccountId { get; set; }
    public string Name      { get; set; }
}

/// <summary>
/// This InputModel is separate from the transfer InputModel of the same name; the namespace decides
/// which one a file gets.
/// </summary>
public class InputModel
{
    public Guid   AccountTreeId { get; set; }
    public string Name          { get; set; }
}

/*
 * A claims menu line. The input is a value charged to a supplier account. The output adds id,
 * number, the menu and supplier as key-value pairs, the supplier's balance, the last exchange
 * voucher date and a status flag.
 */
using System;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Core.Models.ClaimsMenuDetails;

public class InputModel
{
    public decimal Value { get; set; }
    public Guid    SupplierAccountId { get; set; }
}

public class OutputModel
{
    public Guid     Id               { get; set; }
    public int      Number           { get; set; }
    public decimal  Value            { get; set; }
    public KeyValuePair ClaimsMenu    { get; set; }
    public KeyValuePair SupplierAccount { get; set; }
    public decimal  SupplierBalance  { get; set; }

    /// <summary>
    /// Held as text, so formatting happens before it is set and any ordering on it compares
    /// strings.
    /// </summary>
    public string   LastExchangeVoucherDate { get; set; }

    public bool     Status           { get; set; }
}

/*
 * Holds only the data shapes for item groups: a row read back from the server and a form carrying
 * name, size level and quantity.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class ItemGroupRow
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public int Sizelevel { get; set; }
    public decimal Quantity { get; set; }
    public bool IsEditable { get; set; }
}

public sealed class ItemGroupForm
{
    public string Name { get; set; } = null!;
    /// <summary>
    /// Starts at 1 rather than 0 when the caller does not set it.
    /// </summary>
    public int Sizelevel { get; set; } = 1;
    public decimal Quantity { get; set; }
}

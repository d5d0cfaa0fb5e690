/*
 * Holds one treasury entry as an id, an optional name and an availability flag.
 */
using System.Net.Http;
using System.Net.Http.Json;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class TreasuryRow
{
    public Guid Id { get; set; }
    public string? Name { get; set; }
    public bool IsAvailable { get; set; }
}

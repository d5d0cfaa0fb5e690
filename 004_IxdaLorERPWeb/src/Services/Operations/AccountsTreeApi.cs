/*
 * Fetches the account tree in one authenticated GET and deserializes it into nodes that each carry
 * their own children.
 */
using IxdaLor.ERP.Web.Contracts.Operations;
using IxdaLor.ERP.Web.Infrastructure.Auth;
using IxdaLor.ERP.Web.Infrastructure.Http;
using System;
using System.Collections.Generic;

namespace IxdaLor.ERP.Web.Services.Operations;

public sealed class AccountTreeNode
{
    public Guid Id { get; set; }
    public string? Number { get; set; }
    public string Name { get; set; } = null!;
    public Guid? ParentId { get; set; }
    public int Level { get; set; }
    public int Nature { get; set; }
    /// <summary>
    /// Starts as an empty list, so a node built in code, or read from a response that omits the
    /// field, can be iterated without a null check.
    /// </summary>
    public List<AccountTreeNode> Children { get; set; } = new();
}


public sealed class AccountsTreeApi : ApiClientBase, IAccountsTreeApi
{
    public AccountsTreeApi(HttpClient http, TokenStore ts) : base(http, ts) { }

    public Task<ApiResult<List<AccountTreeNode>>> ListAsync(CancellationToken ct = default)
        => SendAsync<List<AccountTreeNode>>(
            new HttpRequestMessage(HttpMethod.Get, "api/AccountsTree"), ct, auth: true);
}

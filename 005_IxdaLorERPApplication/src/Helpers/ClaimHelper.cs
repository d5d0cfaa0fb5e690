/*
 * Converts lists of permission names to and from a claim's string value using the core Serialize
 * and Deserialize extensions.
 */
using System.Security.Claims;
using IxdaLor.ERP.Core.Extensions;

namespace IxdaLor.ERP.Application.Helpers;

public static class ClaimHelper
{
    public static string SerializePermissions(List<string> permissions) => permissions.Serialize();

    public static List<string>? DeserializePermissions(this Claim claim) => claim.Value.Deserialize<List<string>?>();
}

using IxdaLor.ERP.Core.Models.Enum;

namespace IxdaLor.ERP.Core.Constants;

/// <summary>
/// Settings key + default for the company's business activity domain.
/// </summary>
public static class CompanySettings
{
    /// <summary>
    /// Key under which the ActivityDomain setting is stored.
    /// </summary>
    public const string ActivityDomainKey = "ActivityDomain";

    /// <summary>
    /// General, value 0, applies when no setting exists.
    /// </summary>
    public const ActivityDomain DefaultActivityDomain = ActivityDomain.General;
}

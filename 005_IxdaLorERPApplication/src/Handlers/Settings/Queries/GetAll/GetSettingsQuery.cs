/*
 * Returns every setting of one scope as a key-to-value dictionary, global scope by default, for
 * callers holding the view-setting permission, with protected values masked.
 */
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Settings.Queries.GetAll;

public record GetSettingsQuery(
    SettingScope Scope = SettingScope.Global,
    Guid? ScopeId = null
) : IQuery<Dictionary<string, string>>;

public class GetSettingsQueryHandler(ISettingsService _settings, ICurrentUser _currentUser)
    : IQueryHandler<GetSettingsQuery, Dictionary<string, string>?>
{
    public async Task<Response<Dictionary<string, string>?>> Handle(GetSettingsQuery request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.ViewSetting))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        var settings = await _settings.GetAllAsync(request.Scope, request.ScopeId, cancellationToken);

        // Mask protected settings: a stored secret is sent as a fixed marker, never its stored value.
        return Response.Success(settings.ToDictionary(
            kv => kv.Key,
            kv => !Setting.IsProtected(kv.Key)
                ? kv.Value
                : (string.IsNullOrEmpty(kv.Value) ? null : "********")));
    }
}

/*
 * Deletes one setting by key, in the global scope unless the command names another scope and scope
 * id. The handler requires the edit-setting permission and rejects a blank key before passing the
 * trimmed key to the settings service.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Settings.Commands.DeleteSetting;

public record DeleteSettingCommand(
    string Key,
    SettingScope Scope = SettingScope.Global,
    Guid? ScopeId = null
) : ICommand;

public class DeleteSettingCommandHandler(ISettingsService _settings, ICurrentUser _currentUser) : ICommandHandler<DeleteSettingCommand>
{
    public async Task<Response> Handle(DeleteSettingCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditSetting))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        if (string.IsNullOrWhiteSpace(request.Key))
            return Response.Fail(ResponseState.BadRequest, "مفتاح الإعداد مطلوب");

        // Whatever the delete finds is not inspected, so a delete success is reported unless this
        // call throws; trimming makes " Key " and "Key" address the same setting.
        await _settings.DeleteAsync(request.Key.Trim(), request.Scope, request.ScopeId, cancellationToken);

        return Response.SuccessDelete();
    }
}

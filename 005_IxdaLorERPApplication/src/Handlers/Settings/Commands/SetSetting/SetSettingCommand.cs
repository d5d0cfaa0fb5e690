/*
 * Stores one setting value under a trimmed key, in the global scope unless another scope and scope
 * id are given. The handler checks the edit-setting permission and a non-blank key, encrypts
 * values of protected keys through the secret protector before writing, and reloads the activity
 * context after the ActivityDomain key is written.
 */
using IxdaLor.ERP.Application.Abstractions.Messaging;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Application.Contracts.Services;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Domains.Settings;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Handlers.Settings.Commands.SetSetting;

public record SetSettingCommand(
    string Key,
    string Value,
    SettingScope Scope = SettingScope.Global,
    Guid? ScopeId = null
) : ICommand;

public class SetSettingCommandHandler(
    ISettingsService _settings,
    ISecretProtector _protector,
    ICurrentUser _currentUser,
    IActivityContext _activity) : ICommandHandler<SetSettingCommand>
{
    public async Task<Response> Handle(SetSettingCommand request, CancellationToken cancellationToken)
    {
        if (!_currentUser.HasPermission(EnumPermission.EditSetting))
            return Response.Fail(ResponseState.Unauthorized, Messages.DontHavePermission);

        if (string.IsNullOrWhiteSpace(request.Key))
            return Response.Fail(ResponseState.BadRequest, "مفتاح الإعداد مطلوب");

        // Only the key is trimmed here; a value for a non-protected key is stored exactly as sent.
        var key = request.Key.Trim();
        var value = request.Value;

        // Encrypt protected values at rest. Sending back the marker
        // "********"/empty means the admin did not change it → keep the existing value.
        if (Setting.IsProtected(key))
        {
            if (string.IsNullOrEmpty(value) || value == "********")
                return Response.SuccessEdit();

            // Failing when no encryption key is configured keeps a protected value from being
            // written in plain text.
            if (!_protector.IsConfigured)
                return Response.Fail(ResponseState.BadRequest,
                    "تعذّر حفظ القيمة السرّية: مفتاح التشفير غير مضبوط على الخادم (Secrets__EncryptionKey).");

            // The value is trimmed only on this path, so the encrypted text never carries
            // surrounding whitespace.
            value = _protector.Protect(value.Trim());
        }

        await _settings.SetRawAsync(key, value, request.Scope, request.ScopeId, cancellationToken);

        // ActivityDomain changes behaviour at runtime, so reload it right away.
        if (string.Equals(key, "ActivityDomain", StringComparison.Ordinal))
            _activity.Reload();

        return Response.SuccessEdit();
    }
}

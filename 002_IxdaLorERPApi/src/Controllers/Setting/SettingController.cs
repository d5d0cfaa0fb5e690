/*
 * Reads, upserts and deletes settings per scope through MediatR, returning each Response inside
 * 200 OK. GET and DELETE take scope and scopeId from the query string, defaulting to Global and
 * null. PUT takes them in a SetSettingRequest body instead, where an omitted Scope keeps the
 * enum's default value, which need not be Global.
 */
using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Settings.Commands.DeleteSetting;
using IxdaLor.ERP.Application.Handlers.Settings.Commands.SetSetting;
using IxdaLor.ERP.Application.Handlers.Settings.Queries.GetAll;
using IxdaLor.ERP.Core.Domains.Settings;

namespace IxdaLor.ERP.Api.Controllers.Setting
{
    /// <summary>
    /// [controller] resolves to "Setting", so all three actions share the single path api/Setting
    /// and differ only by HTTP verb.
    /// </summary>
    [Route("api/[controller]")]
    public class SettingController : ApiController
    {
        private readonly IMediator _mediator;

        public SettingController(IMediator mediator)
        {
            _mediator = mediator;
        }

        /// <summary>
        /// خريطة الإعدادات (المفتاح ← القيمة) لنطاق معيّن.
        /// النطاق الافتراضي Global؛ مرّر scope=Branch أو Department مع معرّف المستوى لقراءة تجاوزات مستوى محدد.
        /// </summary>
        [HttpGet]
        public async Task<ActionResult<Response<Dictionary<string, string>>>> GetAll(
            [FromQuery] SettingScope scope = SettingScope.Global,
            [FromQuery] Guid? scopeId = null)
        {
            var response = await _mediator.Send(new GetSettingsQuery(scope, scopeId));
            return Ok(response);
        }

        /// <summary>يحفظ/يحدّث إعداداً (upsert على المفتاح + النطاق).</summary>
        [HttpPut]
        public async Task<ActionResult<Response>> Set([FromBody] SetSettingRequest request)
        {
            // The request fields are passed positionally in the order key, value, scope, scopeId.
            var response = await _mediator.Send(new SetSettingCommand(request.Key, request.Value, request.Scope, request.ScopeId));
            return Ok(response);
        }

        /// <summary>يحذف إعداداً فيرجع الافتراضي الضمني في التطبيق.</summary>
        [HttpDelete]
        public async Task<ActionResult<Response>> Delete(
            [FromQuery] string key,
            [FromQuery] SettingScope scope = SettingScope.Global,
            [FromQuery] Guid? scopeId = null)
        {
            // Key, scope and scopeId together pick which entry to delete.
            var response = await _mediator.Send(new DeleteSettingCommand(key, scope, scopeId));
            return Ok(response);
        }
    }

    /// <summary>
    /// Body of the PUT action. Key starts as an empty string, so an omitted key arrives as ""
    /// rather than null, while Value has no initializer and can be null.
    /// </summary>
    public class SetSettingRequest
    {
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; }
        public SettingScope Scope { get; set; }
        public Guid? ScopeId { get; set; }
    }
}

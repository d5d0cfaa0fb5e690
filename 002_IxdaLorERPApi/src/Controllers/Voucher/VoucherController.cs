using MediatR;
using Microsoft.AspNetCore.Mvc;
using IxdaLor.ERP.Application.Handlers.Voucher.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Voucher.Queries.GetVouchers;
using IxdaLor.ERP.Application.Handlers.Voucher.Queries.Preload;
using IxdaLor.ERP.Core.Models.Enums.Vouchers;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Api.Controllers.Voucher;

[Route("api/[controller]")]
public class VoucherController : ApiController
{
    private readonly IMediator _mediator;

    public VoucherController(IMediator mediator)
    {
        _mediator = mediator;
    }

    [HttpGet]
    public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> GetAll([FromQuery] VoucherType type, [FromQuery] FilterModel filter)
    {
        var response = await _mediator.Send(new GetVouchersQuery(type, filter));
        return Ok(response);
    }

    [HttpGet("preload")]
    public async Task<ActionResult<Response<PreLoadModel>>> Preload([FromQuery] VoucherType type)
    {
        var response = await _mediator.Send(new PreloadVoucherQuery(type));
        return Ok(response);
    }

    [HttpPost]
    public async Task<ActionResult<Response>> Create([FromBody] InputModel input)
    {
        var response = await _mediator.Send(new CreateVoucherCommand(input));

        return Ok(response.IsValid ? Core.Shared.Response.SuccessCreate() : Core.Shared.Response.Fail(response.State, response.Message ?? string.Empty));
    }
}

/*
 * Exposes sales invoice operations over HTTP by wrapping each input in a MediatR command or query.
 * Every action returns the handler's Response inside 200 OK, so success or failure travels in the
 * body, not the status code. Drafts have a lifecycle: create (directly or from a cart), edit with
 * PUT, certify by Guid id, or delete. Reversal instead addresses an invoice by an integer number.
 * The two cart endpoints sit in their own API explorer group and run under the named "sync"
 * rate-limit policy.
 */
using System.Collections.Generic;
using MediatR;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.RateLimiting;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Create;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.CreateDraft;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.CreateCartDraft;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.DeleteDraft;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.EditDraft;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.Reverse;
using IxdaLor.ERP.Application.Handlers.Sales.Commands.SetCertified;
using IxdaLor.ERP.Application.Handlers.Sales.Queries.Filter;
using IxdaLor.ERP.Application.Handlers.Sales.Queries.GetSalesInvoice;
using IxdaLor.ERP.Application.Handlers.Sales.Queries.GetCartDraftStatus;
using IxdaLor.ERP.Application.Handlers.Sales.Queries.Preload;
using IxdaLor.ERP.Application.Handlers.Sales.Queries.SearchAccounts;
using IxdaLor.ERP.Application.Requests.Sales;
using CustomerAccountModel = IxdaLor.ERP.Core.Models.AccountingModels.AccountModels.CustomerAccountModel;
using IxdaLor.ERP.Core.Models.SalesInvoice;

namespace IxdaLor.ERP.Api.Controllers.SalesInvoice
{
    /// <summary>
    /// [controller] resolves to "SalesInvoice", giving routes under api/SalesInvoice.
    /// </summary>
    [Route("api/[controller]")]
    public class SalesInvoiceController : ApiController
    {
        private readonly IMediator _mediator;

        public SalesInvoiceController(IMediator mediator)
        {
            _mediator = mediator;
        }

        /// <summary>
        /// All filter fields bind from the query string into one FilterModel.
        /// </summary>
        [HttpGet("filter")]
        public async Task<ActionResult<Response<IEnumerable<OutputModel>>>> Filter([FromQuery] FilterModel filter)
        {
            var respose = await _mediator.Send(new FilterSalesInvoicesQuery(filter));
            return Ok(respose);
        }

        /// <summary>
        /// يُرجع تفاصيل الفاتورة الكاملة: الهيدر، كل السطور (قطع/خدمات/رسوم)، فقرات التور إن وُجدت، وبنود المحاسبة.
        /// </summary>
        [HttpGet("{id:guid}")]
        public async Task<ActionResult<Response<ExtendOutputModel>>> Get(Guid id)
        {
            var respose = await _mediator.Send(new GetSalesInvoiceQuery(id));
            return Ok(respose);
        }

        [HttpGet("preload")]
        public async Task<ActionResult<Response<PreLoadModel>>> Preload()
        {
            var respose = await _mediator.Send(new PreloadSalesInvoiceQuery());
            return Ok(respose);
        }

        [HttpGet("search-accounts")]
        public async Task<ActionResult<Response<IEnumerable<CustomerAccountModel>>>> SearchAccounts([FromQuery] string name)
        {
            // A missing name becomes an empty string, so the query never receives null. What an
            // empty search returns is up to its handler.
            var respose = await _mediator.Send(new SearchSalesAccountsQuery(name ?? string.Empty));
            return Ok(respose);
        }

        /// <summary>
        /// Create takes the same InputModel as CreateDraft and Certify, but returns an int/string
        /// pair where CreateDraft returns an int/Guid pair.
        /// </summary>
        [HttpPost]
        public async Task<ActionResult<Response<KeyValuePair<int, string>>>> Create([FromBody] InputModel input)
        {
            var respose = await _mediator.Send(new CreateSalesInvoiceCommand(input));
            return Ok(respose);
        }

        [HttpGet("item-quantity")]
        public async Task<ActionResult<Response<ItemQuantityModel>>> ItemQuantity([FromQuery] Guid inventoryId, [FromQuery] Guid itemId)
        {
            // Unlike the other actions, this request is built with an object initializer. An
            // omitted inventoryId or itemId binds to the Guid default instead of failing.
            var response = await _mediator.Send(new GetItemAvailableQuantityBeforeAddRequest
            {
                InventoryId = inventoryId,
                ItemId = itemId
            });
            return Ok(response);
        }

        /// <summary>
        /// ينشئ مسودة فاتورة بيع (بدون ترحيل). POST /api/SalesInvoice/draft
        /// </summary>
        [HttpPost("draft")]
        public async Task<ActionResult<Response<KeyValuePair<int, Guid>>>> CreateDraft([FromBody] InputModel input)
        {
            var response = await _mediator.Send(new CreateDraftSalesInvoiceCommand(input));
            return Ok(response);
        }

        /// <summary>
        /// ينشئ مسودة فاتورة بيع من سلة الشراء (tajir). POST /api/SalesInvoice/cart
        /// </summary>
        [HttpPost("cart")]
        [ApiExplorerSettings(GroupName = "tajir-v1.0")]
        [Microsoft.AspNetCore.RateLimiting.EnableRateLimiting("sync")]
        public async Task<ActionResult<Response<CartResultModel>>> CreateFromCart([FromBody] CartInputModel input)
        {
            var response = await _mediator.Send(new CreateCartDraftCommand(input));
            return Ok(response);
        }

        /// <summary>
        /// استعلام متزامن لحالة تحويل سلة إلى مسودة. GET /api/SalesInvoice/cart/{id}
        /// </summary>
        [HttpGet("cart/{id:guid}")]
        [ApiExplorerSettings(GroupName = "tajir-v1.0")]
        [Microsoft.AspNetCore.RateLimiting.EnableRateLimiting("sync")]
        public async Task<ActionResult<Response<CartStatusModel>>> CartStatus(Guid id)
        {
            var response = await _mediator.Send(new GetCartDraftStatusQuery(id));
            return Ok(response);
        }

        /// <summary>
        /// يعدّل مسودة فاتورة بيع قائمة (header + lines بالمزامنة). PUT /api/SalesInvoice/draft
        /// </summary>
        [HttpPut("draft")]
        public async Task<ActionResult<Response<Guid>>> EditDraft([FromBody] EditModel input)
        {
            var response = await _mediator.Send(new EditDraftSalesInvoiceCommand(input));
            return Ok(response);
        }

        /// <summary>
        /// يرحّل مسودة القطع إلى فاتورة بيع مؤكّدة (SalesInvoiceCertify) داخل transaction واحدة. POST /api/SalesInvoice/{id}/certify
        /// </summary>
        [HttpPost("{id:guid}/certify")]
        public async Task<ActionResult<Response<KeyValuePair<int, string>>>> Certify(Guid id, [FromBody] InputModel input)
        {
            var response = await _mediator.Send(new SetCertifiedSalesInvoiceCommand(id, input));
            return Ok(response);
        }

        /// <summary>
        /// يحذف مسودة فاتورة بيع (لا فاتورة مؤكّدة ولا سجل header). DELETE /api/SalesInvoice/draft/{id}
        /// </summary>
        [HttpDelete("draft/{id:guid}")]
        public async Task<ActionResult<Response>> DeleteDraft(Guid id)
        {
            var response = await _mediator.Send(new DeleteDraftSalesInvoiceCommand(id));
            return Ok(response);
        }

        /// <summary>
        /// Reverses a certified sales invoice, found by its number as the command takes it. POST /api/SalesInvoice/{number}/reverse
        /// </summary>
        [HttpPost("{number:int}/reverse")]
        public async Task<ActionResult<Response>> Reverse(int number)
        {
            var response = await _mediator.Send(new ReverseSalesInvoiceCommand(number));
            return Ok(response);
        }
    }
}

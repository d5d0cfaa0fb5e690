/*
 * Lets ship-chandling users list sales invoices through a filter model and attach ship, port,
 * currency, exchange-rate and bank-reference data to an existing sales invoice. The apply method
 * always checks the same guards in order: EditSalesInvoice permission, existence, department
 * ownership, certification, permission for financial operations and date validation. Each guard
 * returns its own failure. The method then updates each field group, loading referenced entities
 * and rejecting missing or deleted ones, and finally records an update event with the next
 * sequence and commits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Application;
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.ShipChandling;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;

namespace IxdaLor.ERP.Application.Business;

public class ShipInvoiceBusiness : Business
{
    public ShipInvoiceBusiness(ApplicationParameters parameters) : base(parameters)
    {
    }

    /// <summary>
    /// إرجاع مجموع العمليات للواجهة العامة المخصصة لتموين السفن
    /// مع التصفية حسب البيانات المحددة في النموذج المدخل.
    /// </summary>
    public async Task<Response<ICollection<ShipInvoiceRow>>> IndexAsync(ShipInvoiceFilterModel model)
    {
        // صلاحية عرض الفواتير العامة نفسها
        if (!CurrentUser.HasPermission(EnumPermission.ViewSalesInvoice))
            return Response.Fail<ICollection<ShipInvoiceRow>>(ResponseState.Forbidden);

        var invoices = await UnitOfWork.ShipInvoices.SearchAsync(model);
        return Response.Success((ICollection<ShipInvoiceRow>)invoices.ToList());
    }

    /// <summary>
    /// تعبئة بيانات تموين السفن على فاتورة مبيعات موجودة.
    /// تخضع لقواعد تعديل الفاتورة العادية (الفرع، التصديق، العمليات المالية، التاريخ)،
    /// كما لا تغيّر المخزون (العملية بلا أثر مخزني).
    /// </summary>
    public async Task<Response> ApplyShipDocumentAsync(Guid salesInvoiceId, ShipDocumentInputModel model)
    {
        // المستخدم الذي يملك صلاحية تعديل الفاتورة العامة يستطيع تعبئة بياناتها
        if (!CurrentUser.HasPermission(EnumPermission.EditSalesInvoice))
            return Response.Fail(ResponseState.Forbidden);

        var salesInvoice = await UnitOfWork.SalesInvoices.FindAsync(salesInvoiceId);
        if (salesInvoice is null)
            return Response.Fail(ResponseState.NotFound, Messages.SalesInvoiceNotFound);

        // WriteGuard and DateGuard hand back ready-made failure responses, which are returned
        // unchanged.
        if (!WriteGuard.CheckOwnership(salesInvoice.DepartmentId, out var ownershipResponse))
            return ownershipResponse!;
        if (salesInvoice.IsCertified)
            return Response.Fail(ResponseState.BadRequest, Messages.CannotEditCertifiedInvoice);
        if (!WriteGuard.CanPerformFinancialOperation(out var financialResponse))
            return financialResponse!;
        if (await DateGuard.ValidateAsync(salesInvoice.Date) is { } dateResponse)
            return dateResponse;

        // A request with no clear flag and no value returns success without recording an event or
        // committing.
        if (!model.ClearShip && !model.ClearPort && !model.ClearCurrency &&
            model.ShipId is null && model.PortId is null && model.CurrencyId is null &&
            model.BankReference is null && model.ExchangeRate is null)
        {
            return Response.SuccessEdit();
        }

        // In each group, the clear flag takes precedence over an id. When the ship is set or
        // cleared, a missing BankReference keeps the invoice's current one. When the ship is not
        // touched, a BankReference on its own is applied by itself.
        if (model.ClearShip)
        {
            salesInvoice.SetShipDocument(null, model.BankReference ?? salesInvoice.BankReference);
        }
        else if (model.ShipId is { } shipId)
        {
            // An early NotFound here or in the later groups returns before CompleteAsync. Changes
            // already made to the invoice earlier in this call are therefore not committed by this
            // method.
            var shipEntity = await UnitOfWork.Ships.FindAsync(shipId);
            if (shipEntity is null || shipEntity.IsDeleted)
                return Response.Fail(ResponseState.NotFound, Messages.ShipNotFound);

            salesInvoice.SetShipDocument(shipEntity, model.BankReference ?? salesInvoice.BankReference);
        }
        else if (model.BankReference is not null)
        {
            salesInvoice.SetBankReference(model.BankReference);
        }

        if (model.ClearPort)
        {
            salesInvoice.SetPort(null);
        }
        else if (model.PortId is { } portId)
        {
            var portEntity = await UnitOfWork.Ports.FindAsync(portId);
            if (portEntity is null || portEntity.IsDeleted)
                return Response.Fail(ResponseState.NotFound, Messages.PortNotFound);

            salesInvoice.SetPort(portEntity);
        }

        if (model.ClearCurrency)
        {
            salesInvoice.SetCurrency(null, null);
        }
        else if (model.CurrencyId is { } currencyId)
        {
            var currencyEntity = await UnitOfWork.Currencies.FindAsync(currencyId);
            if (currencyEntity is null || currencyEntity.IsDeleted)
                return Response.Fail(ResponseState.NotFound, Messages.CurrencyNotFound);

            // Choosing a currency needs a positive rate. A CurrencyId with ExchangeRate null or 0
            // returns Unacceptable.
            if (model.ExchangeRate is not { } rate || rate <= 0)
                return Response.Fail(ResponseState.Unacceptable, Messages.ExchangeRateRequired);

            salesInvoice.SetCurrency(currencyEntity, model.ExchangeRate);
        }
        else if (model.ExchangeRate is { } newRate && newRate > 0 && salesInvoice.CurrencyId is not null)
        {
            salesInvoice.SetExchangeRate(model.ExchangeRate);
        }

        // ToUpdatedDto receives the invoice Number, which this method does not change.
        await salesInvoice.ToUpdatedDto(salesInvoice.Number).PersistAsync(
            salesInvoice.Id,
            salesInvoice.NextSequence(),
            CurrentUser,
            UnitOfWork);

        await UnitOfWork.CompleteAsync();

        return Response.SuccessEdit();
    }
}

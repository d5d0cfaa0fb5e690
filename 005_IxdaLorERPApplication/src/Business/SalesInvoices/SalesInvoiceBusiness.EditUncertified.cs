/*
 * Edits a sales invoice that is not yet certified, rewriting its lines, accounts and payments from
 * the incoming model. It runs the date and permission preconditions, model validation, a load of
 * the full invoice and a department ownership check in that order, and any failure returns at
 * once. It then resolves every referenced account, checks ownership on each, replaces all detail
 * lines, applies totals and currency data, rebuilds the payment list, and persists an updated DTO
 * before completing the unit of work. All early returns come before CompleteAsync.
 */
using EntityFramework.Exceptions.Common;
using Microsoft.Data.SqlClient;
using Microsoft.Extensions.DependencyInjection;
using IxdaLor.ERP.Application.IBusiness.SalesInvoices;
using IxdaLor.ERP.Application.IRepositories;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using System.Transactions;
using IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount;
using IxdaLor.ERP.Core.Entities.ItemComponent;
using IxdaLor.ERP.Core.Entities.SalesInvoices;
using IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using IxdaLor.ERP.Application.Events;
using IxdaLor.ERP.Application.Dtos.Send.SalesInvoices.V1;
using EditModel = IxdaLor.ERP.Core.Models.SalesInvoice.EditModel;

namespace IxdaLor.ERP.Application.Business.SalesInvoices
{
    public partial class SalesInvoiceBusiness : Business, ISalesInvoiceBusiness
    {
        public async Task<Response<Guid>> EditUncertifiedAsync(EditModel model)
        {
            // ════════ [SECURITY P2] preconditions كذلك في Edit لمنع تعديل فاتورة لفترة مغلقة ════════
            var editPreCheck = await EnsurePreconditionsAsync(EnumPermission.EditSalesInvoice, model.Date);
            // A non-null result from the precondition check is a failure response and ends the
            // edit.
            if (editPreCheck != null) return editPreCheck.Value;

            if (!await _validation.IsCorrectAsync(model, EnumPermission.EditSalesInvoice))
                return _validation.Response;

            var sale = await UnitOfWork.SalesInvoices.GetCompleteSaleInvoiceAsync(model.Id);
            if (sale is null) return Response.Fail(ResponseState.NotFound, Messages.SaleInvoiceNotFound);

            // ════════ [SECURITY P3] ownership على الفاتورة الموجودة في DB ════════
            if (!WriteGuard.CheckOwnership(sale.DepartmentId, out var saleEditOwnership)) return saleEditOwnership;

            // Certified invoices are turned away here and must go through EditAsync instead.
            if (sale.IsCertified)
                return Response.Fail(ResponseState.BadRequest,
                    "لا يمكن استخدام EditUncertified على فاتورة معتمدة — استخدم EditAsync.");

            // ════════ [SECURITY P3] resolve accounts with ownership على دفعات جديدة ════════
            var paymentsToPersist = new List<(Account Account, decimal Value)>();
            // A null or empty Payments list skips this block, since a null Count never compares
            // greater than zero.
            if (model.Payments?.Count > 0)
            {
                if (model.Payments.Any(p => p.Value <= 0))
                    return Response.Fail(ResponseState.Unacceptable,
                        "قيمة كل طريقة دفع يجب أن تكون أكبر من صفر");

                // Two entries with the same PaymentAccountId, such as two payments to one cash
                // account, are rejected rather than merged.
                if (model.Payments.GroupBy(p => p.PaymentAccountId).Any(g => g.Count() > 1))
                    return Response.Fail(ResponseState.Unacceptable,
                        "تكرار نفس طريقة الدفع غير مسموح");

                // Each account is loaded and ownership-checked before anything is added, so the
                // first missing or foreign account stops the edit.
                foreach (var pay in model.Payments)
                {
                    var payAcc = await UnitOfWork.Accounts.FindAsync(pay.PaymentAccountId, false);
                    if (payAcc is null) return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
                    if (!WriteGuard.CheckOwnership(payAcc.DepartmentId, out var payOwn)) return payOwn;
                    paymentsToPersist.Add((payAcc, pay.Value));
                }
            }

            Account? paymentAcc;
            if (paymentsToPersist.Count > 0)
            {
                // في حالة الدفعات المتعددة، حدد حساب الدفع علي أساس الدفعة الأولي لأغراض القيد
                paymentAcc = paymentsToPersist[0].Account;
            }
            else
            {
                // الاحتفاظ بالحساب القديم لو لم يرسل جديد
                paymentAcc = sale.PaymentAccount;
                // Guid.Empty, or the invoice's current account id, means the stored payment
                // account is kept without a lookup.
                if (model.PaymentAccountId != Guid.Empty && model.PaymentAccountId != sale.PaymentAccountId)
                {
                    paymentAcc = await UnitOfWork.Accounts.FindAsync(model.PaymentAccountId, false);
                    if (paymentAcc is null) return Response.Fail(ResponseState.NotFound, Messages.PaymentMethodNotFound);
                    if (!WriteGuard.CheckOwnership(paymentAcc.DepartmentId, out var payOwn)) return payOwn;
                }

                // With no payment list, PaidValue becomes a single payment against the chosen
                // account, and a zero value leaves no payments at all.
                if (model.PaidValue > 0)
                {
                    paymentsToPersist.Add((paymentAcc, model.PaidValue));
                }
            }

            var targetAcc = sale.TargetAccount;
            // A null TargetAccount or AccountId, or the same id as stored, keeps the existing
            // target account.
            if (model.TargetAccount?.AccountId is not null && model.TargetAccount.AccountId != sale.TargetAccountId)
            {
                targetAcc = await UnitOfWork.Accounts.FindAsync(model.TargetAccount.AccountId, false);
                if (targetAcc is null) return Response.Fail(ResponseState.NotFound, Messages.AccountsNotFound);
                if (!WriteGuard.CheckOwnership(targetAcc.DepartmentId, out var tgOwn)) return tgOwn;
            }

            // ابحث عن عناصر التفاصيل وحذفها
            var iDsForRemoving = sale.SalesInvoiceDetails.Select(d => d.Id).ToList();
            // Every existing line is removed and the lines are rebuilt from the model, so lines
            // the model omits are gone after the edit.
            sale.RemoveSalesInvoiceDetails(iDsForRemoving);

            foreach (var detail in model.InvoiceDetails)
            {
                // The item's measure units are fetched and matched on MeasureUnitId, and a missing
                // match fails with the item name appended to the message.
                var measure = (await UnitOfWork.ItemMeasureUnit.GetItemMeasureUnitsByItemId(detail.ItemId))
                                .FirstOrDefault(u => u.MeasureUnitId == detail.MeasureUnitId);
                if (measure is null) return Response.Fail(ResponseState.NotFound, $"{Messages.ItemMeasureunitnotfound}{detail.ItemName}");

                var newDetail = new SalesInvoiceDetail(
                    measure.Id, detail.Quantity, detail.Price, detail.TotalPrice,
                    detail.Reduction, detail.InvoicePercentageReduction,
                    detail.NetValue, new List<SalesDetailLocation>());
                newDetail.SetForeignPrice(detail.ForeignPrice);
                sale.SalesInvoiceDetails.Add(newDetail);
            }

            // خصائص الفاتورة الأساسية
            var scaledReduction = decimal.Round(model.TotalReduction, 3);
            sale.Modify(
                model.TotalValue, scaledReduction, model.NetValue, model.PaidValue,
                model.Note, model.Type, paymentAcc!, targetAcc!);

            sale.Modify(false);

            // ════════ [CUR / P5-2] ════════
            var editCurErr = await ApplyForeignAndShipAsync(sale, model);
            // A non-null result is an error response from the currency and shipping step.
            if (editCurErr is not null) return editCurErr.Value;

            // تحديث الدفعات
            sale.Payments.Clear();
            // The payment list is cleared and refilled from the resolved pairs, so it ends up
            // matching the request exactly.
            foreach (var (payAcc, val) in paymentsToPersist)
            {
                sale.Payments.Add(new SalesInvoicePayment(payAcc, val));
            }

            // The DTO is persisted with the invoice's next sequence and the current user before
            // the unit of work is completed.
            await SalesInvoiceDtoExtensions.ToUpdatedDto(sale, sale.Number)
                .PersistAsync(sale.Id, sale.NextSequence(), CurrentUser, UnitOfWork);
            await UnitOfWork.CompleteAsync();
            return Response.SuccessEdit(sale.Id);
        }
    }
}

/*
 * Saves a sales invoice from the form's current state, either creating it or editing an existing
 * one. Both save paths first check the selected account, the detail rows and the money totals, and
 * show a message and stop on the first check that fails. They then copy the form state, the
 * commission fields and the session settings into a service model and send it through a
 * short-lived ERPApp. On success they optionally print, show the server's message and raise
 * completion events. Create then resets the form for the next invoice, while edit closes the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Core;
using IxdaLor.ERP.Core.Models.Activity;
using IxdaLor.ERP.Core.Models.Enums;
using IxdaLor.ERP.Core.Models.Inventorys;
using IxdaLor.ERP.Core.Models.ItemComponent.Item;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using InputModel = IxdaLor.ERP.Core.Models.SalesInvoice.InputModel;
using EditModel = IxdaLor.ERP.Core.Models.SalesInvoice.EditModel;
using IxdaLor.ERP.Core.Models.SalesInvoiceDetail;
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.Helpers.Reports;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.View.SalesInvoices;
using IxdaLor.ERP.Wpf.View.SalesInvoices.Report;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices
{
    public partial class SecondFormViewModel : NotifyPropertyChanged, IMultiPaymentSource
    {
        /// <summary>
        /// Both CanCreate overloads give the same answer, based only on whether the current user
        /// holds the SalesInvoiceCreate permission.
        /// </summary>
        private bool CanCreate()
        {
            return _currentUser.HasPermission(EnumPermission.SalesInvoiceCreate);
        }

        /// <summary>
        /// The id argument is not read, so the result never depends on which invoice is passed.
        /// </summary>
        private bool CanCreate(Guid id)
        {
            return _currentUser.HasPermission(EnumPermission.SalesInvoiceCreate);
        }
 

        /// <summary>
        /// Numbers the detail rows from 1 in their current collection order, so three rows become
        /// 1, 2 and 3. The method does all its work synchronously and returns an already completed
        /// task.
        /// </summary>
        public async Task FillSerialNumberAsync()
        {
            int serial = 1;
            foreach (var row in SalesDetailRows)
            {
                row.SerialNumber = serial++;
            }
            await Task.CompletedTask;
        }

        #region Create
        /// <summary>
        /// Either certifies the invoice already loaded in the form or creates a new one. After a
        /// successful save it resets the form so a fresh invoice can be entered.
        /// </summary>
        public async Task CreateAsync(Guid paymentAccountId)
        {
            InputModel model = new InputModel();

            // Every early return inside this try still runs the finally block, so CanExcute is set
            // back to true on each exit path.
            try
            {
                if (!_services.IsSessionOpen())
                    return;

                // التحقق من اختيار الجهة
                if (SelectedTargetAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectTargetAccount);
                    return;
                }

                // التحقق من وجود تفاصيل
                if (SalesDetailRows.Count == 0)
                {
                    _services.DisplayMessage(Core.Resources.Messages.CannotSaveEmptySalesInvoice);
                    return;
                }

                // The checks run in this order and the first failure wins. For example, with total
                // 100, reduction 20 and net 80, a paid value of 90 passes the checks above and is
                // rejected only at the PaidValue > NetValue check.
                if (TotalReduction > TotalValue)
                {
                    _services.DisplayMessage(Core.Resources.Messages.TotalReductionShouldLessThanTotal);
                    return;
                }

                // A negative net value reports the same message as an oversized reduction.
                if (NetValue < 0)
                {
                    _services.DisplayMessage(Core.Resources.Messages.TotalReductionShouldLessThanTotal);
                    return;
                }
                if (PaidValue < 0)
                {
                    _services.DisplayMessage(Core.Resources.Messages.PaidValueShouldBeZeroOrMore);
                    return;
                }
                if (PaidValue > NetValue)
                {
                    _services.DisplayMessage(Core.Resources.Messages.PaidValueShouldLessThanNetValue);
                    return;
                }
                model.Type = SelectedType;
                model.Date = Date;
                model.Note = Note;
                model.TargetAccount = SelectedTargetAccount;
                model.PaymentAccountId = paymentAccountId;
                model.InventoryId = SelectedInventory.Id;
                model.MarketerAccount = SelectedMarketerAccount;
                model.UserId = _currentUser.Id;
                model.TotalValue = TotalValue;
                model.TotalReduction = TotalReduction;
                model.NetValue = NetValue;
                model.PaidValue = PaidValue;
                model.InvoiceDetails = SalesDetailRows.ToModels();
                model.DirectSellingCommission = _directSellingCommission;
                model.OrdersCommission = _ordersCommission;
                model.JumletAljumlaCommission = _jumletAljumlaCommission;
                model.JumlaCommission = _jumlaCommission;
                model.SectoralCommission = _sectoralCommission;
                model.SessionId = ERPSettingProperty.ActiveSessionId;
                // The commission calculation type is stored in settings as a different type and is
                // cast into the core enum here.
                model.CommissionCalculationType = (Core.Models.Enums.CommissionCalculationType)ERPSettingProperty.CommissionCalculationType;
                model.IsCommissionCalculater = ERPSettingProperty.IsCommissionCalculater;
                // Split payments are attached only in multi-payment mode. Otherwise Payments keeps
                // the model's default and the single paymentAccountId is used.
                if (IsMultiPaymentMode)
                {
                    model.Payments = MultiPayments.Select(p => new Core.Models.SalesInvoice.PaymentInputModel
                    {
                        PaymentAccountId = p.PaymentAccountId,
                        Value = p.Value
                    }).ToList();
                }

                ApplyActivityFields(model);

                Response<KeyValuePair<int, string>> response;
                // The ERPApp is created for this single call and disposed when the using block
                // ends, before the response is inspected.
                using (ERPApp app = await _services.InitializeAsync())
                {
                    // A form that holds a saved id but is not yet certified is certified in place.
                    // Every other case creates a new invoice.
                    if (!Certified && _salesInvoceId != Guid.Empty)
                    {
                        // حالة 1: اعتماد فاتورة موجودة
                        response = await app.SalesInvoices.SetCertifiedAsync(model, _salesInvoceId);
                    }
                    else
                    {
                        // حالة 2: إنشاء فاتورة جديدة
                        response = await app.SalesInvoices.CreateAsync(model);
                    }
                } // التخلص التلقائي من app هنا

                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // On success the response pairs the new invoice number (Key) with the payment
                // account name (Value).
                Number = response.Model.Key;
                PaymentAccountName = response.Model.Value;
                // Certified and Number are set before printing so the report built from this view
                // model shows the saved state. They are cleared again right after.
                Certified = true;

                if (IsPrint)
                {
                    // The report reads this view model directly, so it must run before ClearAsync
                    // wipes the rows and totals.
                    new SalesInvoiceReport(this, ShipDocumentKind.Invoice);
                }

                // The reset order leaves the form with no invoice id, uncertified and numbered 0,
                // which means the next call goes down the create branch.
                await ClearAsync();
                ResetActivityFields();
                _salesInvoceId = Guid.Empty;
                Certified = false;
                Number = 0;
                _services.DisplayMessage(response.Message);
                OnRemoveSalesDetailRowComplete();
                OnCreateInvoiceComplete();
            }
            catch (Exception ex)
            {
                // The exception is logged together with the partly filled model and is not
                // rethrown to the caller.
                _services.LogError("SalesInvoice / SecondFormViewModel / CreateAsync", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }


        #endregion

        #region Edit
        /// <summary>
        /// The call is ignored unless idempotentId matches the form's current IdempotentId. An
        /// uncertified invoice is handed to EditSaveUnCertifiedAsync instead of this path.
        /// </summary>
        public async Task EditAsync(Guid idempotentId, Guid paymentMethodId)
        {
            if (idempotentId != IdempotentId)
            {
                return;
            }
            if (!Certified)
            {
                await EditSaveUnCertifiedAsync(idempotentId,paymentMethodId);
                return;
            }

            // Commands are disabled only from this point on. The two early returns above leave
            // CanExcute unchanged, while the finally below restores it on every exit from the try.
            CanExcute = false;
            EditModel model = new EditModel();

            try
            {
                // التحقق من اختيار الجهة
                if (SelectedTargetAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectTargetAccount);
                    return;
                }

                // التحقق من وجود تفاصيل
                if (SalesDetailRows.Count == 0)
                {
                    _services.DisplayMessage(Core.Resources.Messages.CannotSaveEmptySalesInvoice);
                    return;
                }

                if (TotalReduction > TotalValue)
                {
                    _services.DisplayMessage(Core.Resources.Messages.TotalReductionShouldLessThanTotal);
                    return;
                }

                if (NetValue < 0)
                {
                    _services.DisplayMessage(Core.Resources.Messages.TotalReductionShouldLessThanTotal);
                    return;
                }
                if (PaidValue < 0)
                {
                    _services.DisplayMessage(Core.Resources.Messages.PaidValueShouldBeZeroOrMore);
                    return;
                }
                if (PaidValue > NetValue)
                {
                    _services.DisplayMessage(Core.Resources.Messages.PaidValueShouldLessThanNetValue);
                    return;
                }

                if (SelectedTargetAccount == null)
                {
                    _services.DisplayMessage(Messages.SelectTargetAccount);
                    return;
                }

                
                model.Id = _salesInvoceId;
                model.TargetAccount = SelectedTargetAccount;
                model.InventoryId = SelectedInventory.Id;
                model.UserId = _currentUser.Id;
                model.TotalValue = TotalValue;
                model.TotalReduction = TotalReduction;
                model.NetValue = NetValue;
                model.PaidValue = PaidValue;
                // Current rows are sent as edit models. Rows deleted in the form travel separately
                // in RemovedDetails so the service can tell edits apart from removals.
                model.InvoiceDetails = SalesDetailRows.ToEditModels();
                model.RemovedDetails = _removedInvoiceDetails;
                model.DirectSellingCommission = _directSellingCommission;
                model.OrdersCommission = _ordersCommission;
                model.JumletAljumlaCommission = _jumletAljumlaCommission;
                model.JumlaCommission = _jumlaCommission;
                model.SectoralCommission = _sectoralCommission;
                model.Date = Date;
                model.SessionId = ERPSettingProperty.ActiveSessionId;
                model.CommissionCalculationType = (Core.Models.Enums.CommissionCalculationType)ERPSettingProperty.CommissionCalculationType;
                model.Type = SelectedType;
                model.Note = Note;
                model.PaymentAccountId = paymentMethodId;

                if (IsMultiPaymentMode)
                {
                    model.Payments = MultiPayments.Select(p => new Core.Models.SalesInvoice.PaymentInputModel
                    {
                        PaymentAccountId = p.PaymentAccountId,
                        Value = p.Value
                    }).ToList();
                }

                Response<string> response;
                using (ERPApp app = await _services.InitializeAsync())
                {
                    // Activity fields are applied here, inside the using block, just before the
                    // edit call.
                    ApplyActivityFields(model);
                    response = await app.SalesInvoices.EditAsync(model);
                }
                if (!response.IsValid)
                {
                    _services.DisplayMessage(response);
                    return;
                }
                // For an edit the response model holds only the payment account name. The invoice
                // number stays unchanged.
                PaymentAccountName = response.Model;
                if (IsPrint)
                {
                    new SalesInvoiceReport(this, ShipDocumentKind.Invoice);
                }
                _services.DisplayMessage(response.Message);
                OnCreateInvoiceComplete();
                // Unlike create, a successful edit does not clear the form. It raises the
                // completion events and then asks the owner to close the form.
                OnEditeInvoiceSucceded(this, new());
                CloseFrom?.Invoke(this, null);
            }
            catch (Exception ex)
            {
                _services.LogError("SalesInvoice / SecondFormViewModel / EditAsync", model, ex);
            }
            finally
            {
                CanExcute = true;
            }
        }
        #endregion
    }
}

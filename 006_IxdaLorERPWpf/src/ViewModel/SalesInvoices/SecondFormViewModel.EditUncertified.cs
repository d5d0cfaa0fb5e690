/*
 * Saves the current state of a sales-invoice form as an edit to an existing uncertified invoice.
 * The form's fields, detail rows and commission values are gathered into one EditModel. In
 * multi-payment mode the per-account payments are added before ApplyActivityFields runs. The model
 * is then sent through a freshly initialised ERP service. CanExcute is cleared for the duration of
 * the call and restored on every exit path.
 */
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Wpf.Extentions.SalesInvoices;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.SalesInvoices.SalesInvoiceDetail;
using TalroNex.MVVM.ViewModel;
using Microsoft.Extensions.Logging;

namespace IxdaLor.ERP.Wpf.ViewModel.SalesInvoices;

public partial class SecondFormViewModel : NotifyPropertyChanged, IMultiPaymentSource
{

    private async Task EditUncertifiedAsync()
    {
        // When any precondition fails, the method returns without sending anything or showing a
        // message. For example, a reduction of 120 against a total of 100 stops here.
        if (_salesInvoceId == Guid.Empty ||
          SelectedTargetAccount == null ||
          SalesDetailRows.Count == 0 ||
          SelectedInventory == null ||
          TotalReduction > TotalValue)
        {
            return;
        }

        // استخدام الحساب الافتراضي للمدفوعات إذا متوفر، وإلا الحساب الافتراضي للخزنة
        Guid paymentAccountId = _defaultPaymentAccountId != Guid.Empty
            ? _defaultPaymentAccountId
            : _treasuryAccountId != Guid.Empty
                ? _treasuryAccountId
                : Guid.Empty;

        // paymentAccountId can still be Guid.Empty at this point if neither default account was
        // set. The model is sent with that value.
        var input = new EditModel
        {
            Id = _salesInvoceId,

            TargetAccount = SelectedTargetAccount,
            InventoryId = SelectedInventory!.Id,
            UserId = _currentUser.Id,

            TotalValue = TotalValue,
            TotalReduction = TotalReduction,
            NetValue = NetValue,
            PaidValue = PaidValue,
            InvoiceDetails = SalesDetailExtention.ToEditModels(SalesDetailRows),
            RemovedDetails = _removedInvoiceDetails,
            DirectSellingCommission = _directSellingCommission,
            OrdersCommission = _ordersCommission,
            JumletAljumlaCommission = _jumletAljumlaCommission,
            JumlaCommission = _jumlaCommission,
            SectoralCommission = _sectoralCommission,
            Date = Date,
            SessionId = ERPSettingProperty.ActiveSessionId,
            CommissionCalculationType = (Core.Models.Enums.CommissionCalculationType)
                ERPSettingProperty.CommissionCalculationType,
            Note = Note,
            Type = SelectedType,
            PaymentAccountId = paymentAccountId
        };

        // تهيئة الدفعات قبل ApplyActivityFields حتى يُحسب PaidValue بشكل صحيح إذا لزم
        if (IsMultiPaymentMode)
        {
            // Outside multi-payment mode, Payments is left at whatever EditModel starts with.
            input.Payments = MultiPayments
                .Select(p => new PaymentInputModel
                {
                    PaymentAccountId = p.PaymentAccountId,
                    Value = p.Value
                })
                .ToList();
        }

        try
        {
            // Clearing CanExcute blocks a second save while this one runs. The finally block sets
            // it back even after the early return or an exception.
            CanExcute = false;
            ApplyActivityFields(input);

            // The service is disposed at the end of the try block.
            using var erpService = await _services.InitializeAsync();
            var response = await erpService.SalesInvoices.EditUncertifiedAsync(input);
            if (!response.IsValid)
            {
                // An invalid response is shown to the user and nothing further is done.
                _services.DisplayMessage(response);
                return;
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged together with the request; LogError also shows them to the
            // user.
            _services.LogError("SalesInvoice / SecondFormViewModel / EditUncertifiedAsync", input, ex);
        }
        finally
        {
            CanExcute = true;
        }
    }
}

/*
 * Code-behind for the account-statement screen, bound to an injected IndexViewModel that holds the
 * selected account, the date range and the statement rows. On construction it resets the search
 * dates, and once the control has loaded it starts the account-detail search. The print button
 * opens an AccountDetailReport window over the same view model. The WhatsApp button fetches the
 * selected account's phone number through an ERPServices session, renders the statement to a
 * temporary PDF, sends it, and then deletes that PDF. Both actions stop with a message when there
 * are no rows.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Account;
using IxdaLor.ERP.Core.Shared;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using IxdaLor.ERP.Application.Contracts;
using IxdaLor.ERP.Wpf.Helpers;
using IxdaLor.ERP.Wpf.Helpers.WhatsApp;
using IxdaLor.ERP.Wpf.Specific;
using IxdaLor.ERP.Wpf.View.AccountDetail.Report;
using System.Windows.Controls;
using IxdaLor.ERP.Core.Resources;
using Microsoft.Extensions.DependencyInjection;

namespace IxdaLor.ERP.Wpf.View.AccountDetail;

public partial class AccountDetailIndex : UserControl
{
    /// <summary>
    /// Shared with the report window and the PDF helper, which read the rows, account and dates
    /// from it.
    /// </summary>
    private readonly IndexViewModel _viewModel;
    readonly ERPServices _service;


    public AccountDetailIndex(IndexViewModel model)
    {
        InitializeComponent();
        _viewModel = model;
        DataContext = _viewModel;
        _service = new ERPServices();
        _viewModel.ResetSearchDate();
        Loaded += (s, e) =>
        {
            // GetAwaiter() only obtains the awaiter, so the search task runs on its own and its
            // completion or failure is not observed here.
            _viewModel.SearchAccountDetailsAsync().GetAwaiter();
        };
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // Checking the rows first means the report window is never opened on an empty statement.
        if (_viewModel.AccountDetailRows.Count() > 0)
        {
            AccountDetailReport report = new AccountDetailReport(_viewModel);
            report.Show();
        }
        else
            _service.DisplayMessage(Core.Resources.Messages.NoDataForPrint);
    }

    private async void BtnSendWhatsApp_Click(object sender, RoutedEventArgs e)
    {
        if (_viewModel.AccountDetailRows.Count() == 0)
        {
            _service.DisplayMessage(Core.Resources.Messages.NoDataForPrint);
            return;
        }

        // The phone lookup below needs the account's Id, so a selected account is required.
        if (_viewModel.SelectedAccount is null)
        {
            _service.DisplayMessage(Core.Resources.Messages.SelectAccount);
            return;
        }

        // Declared outside the try so the finally block can remove the file even when sending
        // throws.
        string? pdfPath = null;
        try
        {
            string? phoneNumber = null;
            // The session is disposed as soon as the phone lookup finishes. An invalid response
            // leaves phoneNumber null, which is caught by the check below.
            using (var app = await _service.InitializeAsync(false))
            {
                var response = await app.SalesInvoices.GetCustomerPhoneAsync(_viewModel.SelectedAccount.Id);
                if (response.IsValid)
                    phoneNumber = response.Model;
            }

            if (string.IsNullOrWhiteSpace(phoneNumber))
            {
                _service.DisplayMessage(Localization.TranslationSource.Instance["NoPhoneNumberForCounterparty"]);
                return;
            }

            pdfPath = WhatsAppPdfHelper.CreateAccountStatementPdf(_viewModel);
            var whatsAppService = ServiceProviderHelper.ServiceProvider.GetRequiredService<IWhatsAppService>();
            // Combines a fixed prefix with the account name. For example, an account named "Main
            // Store" yields the prefix followed by "Main Store.pdf".
            string fileName = $"كشف_حساب_{_viewModel.SelectedAccount.Name}.pdf";
            var sendResult = await whatsAppService.SendDocumentAsync(
                phoneNumber,
                pdfPath,
                fileName);

            if (sendResult.Success)
                _service.DisplayMessage(Localization.TranslationSource.Instance["AccountStatementSentViaWhatsApp"]);
            else
                _service.DisplayMessage(Localization.TranslationSource.Instance["AccountStatementWhatsAppSendFailed"]);
        }
        catch (Exception error)
        {
            // Any failure in the lookup, PDF creation or sending is logged under this context
            // string, and no result message is shown from this path.
            _service.LogError(@"AccountDetail / SendStatementViaWhatsAppAsync",null, error);
        }
        finally
        {
            if (pdfPath != null && File.Exists(pdfPath))
            {
                // A file that cannot be deleted is left in place rather than letting an exception
                // escape the finally block.
                try { File.Delete(pdfPath); } catch { }
            }
        }
    }
}

/*
 * Wraps a customer-commission input into a command that returns a voucher OutputModel. The aliases
 * pick Voucher.OutputModel and CustomerCommissions.InputModel, since both namespaces are imported.
 */
using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;
using OutputModel = IxdaLor.ERP.Core.Models.Voucher.OutputModel;
using InputModel = IxdaLor.ERP.Core.Models.CustomerCommissions.InputModel;

namespace IxdaLor.ERP.Application.Handlers.CustomerCommission.Commands.Exchange;

public record ExchangeCommissionsCommand(InputModel Input) : ICommand<OutputModel>;

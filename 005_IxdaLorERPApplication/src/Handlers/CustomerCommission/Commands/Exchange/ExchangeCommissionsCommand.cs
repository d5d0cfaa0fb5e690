using IxdaLor.ERP.Core.Models.CustomerCommissions;
using IxdaLor.ERP.Core.Models.Voucher;
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Application.Abstractions.Messaging;

namespace IxdaLor.ERP.Application.Handlers.CustomerCommission.Commands.Exchange;

public record ExchangeCommissionsCommand(InputModel Input) : ICommand<OutputModel>;

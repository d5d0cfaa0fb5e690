/*
 * Carries a binding status, with optional details of another machine's binding.
 */
namespace IxdaLor.ERP.Application.Contracts;

public sealed record TreasuryBindingResult(
    BindingStatus Status,
    string? OtherMachineId = null,
    string? OtherMachineName = null,
    DateTime? OtherBoundAt = null);

/*
 * One trial-balance line: account name, number, Debtor and Creditor amounts.
 */
namespace IxdaLor.ERP.Api.Services.Reporting;

public sealed record TrialBalanceRow(string Name, string Number, decimal Debtor, decimal Creditor);

/*
 * Fiscal year state, open (1) or closed (2), so 0 matches neither.
 */
namespace IxdaLor.ERP.Core.Domains.FiscalYears;

public enum FiscalYearStatus
{
    Open = 1,
    Closed = 2
}

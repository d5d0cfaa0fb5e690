/*
 * Paged search over accounts by name or number, with a flag for more-than-zero balances.
 */
namespace IxdaLor.ERP.Core.Models.AccountingModels.AccountModels;

using IxdaLor.ERP.Core.Models.Pagination;

public class FilterModel : IPagination
{
    public string NameOrNumber  { get; set; }

    /// <summary>
    /// Defaults ask for page 1 of 25 rows with IsMoreThanZero on.
    /// </summary>
    public int CurrentPage { get; set; } = 1;

    public bool IsMoreThanZero { get; set; } = true;
    public int PageSize { get; set; } = 25;    

}

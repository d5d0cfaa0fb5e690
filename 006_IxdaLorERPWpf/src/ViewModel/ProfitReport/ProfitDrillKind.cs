namespace IxdaLor.ERP.Wpf.ViewModel.ProfitReport
{
    /// <summary>
    /// The profit report line a drill-down page lists.
    /// </summary>
    public enum ProfitDrillKind
    {
        EarnedDiscount,
        AllowedDiscount,
        WagesAndSalaries,
        GeneralExpenses,
        Damages,
        Adjustments
    }
}

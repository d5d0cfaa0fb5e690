/*
 * Holds one integer constant, FiltredItem, fixed at 30.
 */
namespace IxdaLor.ERP.Application.Constant;

public class ResultCount
{
    public const int FiltredItem = 30;
}

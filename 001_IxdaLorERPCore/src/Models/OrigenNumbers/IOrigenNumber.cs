/*
 * Origin-number contract with only the Name inherited from IFastMenu.
 */
using IxdaLor.ERP.Core.Models.FastMenus;

namespace IxdaLor.ERP.Core.Models.OrigenNumbers
{
    public interface IOrigenNumber :IFastMenu
    {
    }
}

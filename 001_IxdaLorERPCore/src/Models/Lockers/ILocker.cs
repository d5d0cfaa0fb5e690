/*
 * Locker contract with only the Name inherited from IFastMenu.
 */
using IxdaLor.ERP.Core.Models.FastMenus;

namespace IxdaLor.ERP.Core.Models.Lockers
{
    public interface ILocker : IFastMenu
    {
    }
}

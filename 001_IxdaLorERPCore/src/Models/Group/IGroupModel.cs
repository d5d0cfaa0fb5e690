/*
 * Group model contract that adds nothing beyond the inherited Name.
 */
using IxdaLor.ERP.Core.Models.FastMenus;

namespace IxdaLor.ERP.Core.Models.Group
{
    public interface IGroupModel : IFastMenu
    {
    }
}

/*
 * Fast menu input implementing IFastMenu with only a name.
 */
namespace IxdaLor.ERP.Core.Models.FastMenus
{
    public class InputModel : IFastMenu
    {
        public string Name { get; set; }
    }
}

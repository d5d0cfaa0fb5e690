/*
 * Fast menu output implementing IFastMenu: a Guid Id plus a name.
 */
namespace IxdaLor.ERP.Core.Models.FastMenus
{
    public class OutputModel : IFastMenu
    {
        #region Properties
        public Guid Id { get; set; }
        public string Name { get; set; }
        #endregion
    }
}

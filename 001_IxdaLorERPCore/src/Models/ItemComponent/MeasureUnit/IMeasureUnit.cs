/*
 * Measure unit contract with only the Name inherited from IFastMenu.
 */
using IxdaLor.ERP.Core.Models.FastMenus;

namespace IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit
{
    public interface IMeasureUnit : IFastMenu
    {
    }
}

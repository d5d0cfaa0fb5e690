/*
 * Measure unit input fields plus an Id.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.ItemMeasureUnit
{
    public class EditModel : InputModel
    {
        public Guid Id { get; set; }
    }
}

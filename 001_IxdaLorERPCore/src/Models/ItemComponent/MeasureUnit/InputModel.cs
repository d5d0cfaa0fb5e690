/*
 * Carries only the name used to create a measure unit.
 */
namespace IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
public class InputModel : IMeasureUnit
{
    public string Name { get; set; }
}

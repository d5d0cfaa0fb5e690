/*
 * Returns a measure unit's id and name.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ItemComponent.MeasureUnit;
public class OutputModel :IMeasureUnit
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}

/*
 * Date range whose two ends both default to the current local time.
 */
using System;

namespace IxdaLor.ERP.Core.Models.ItemComponent.Item;
public class MovementFilterModel
{
    public DateTime DateFrom { get; set; } = DateTime.Now;
    public DateTime DateTo { get; set; } = DateTime.Now;
}

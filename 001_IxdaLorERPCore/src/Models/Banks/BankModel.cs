/*
 * Bank screen shapes. They cover a name filter, a grid row with payment method count, a validated
 * create input, a plain output and a preload holding the bank list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace IxdaLor.ERP.Core.Models.Banks;

public class FilterModel
{
    public string Name { get; set; }
}

public class GridRow
{
    public Guid Id { get; set; }
    public string Name { get; set; }
    public int PaymentMethodsCount { get; set; }
}

public class InputModel
{
    /// <summary>
    /// Validation rejects a missing Name or one longer than 100 characters, reporting the messages
    /// given here.
    /// </summary>
    [Required(ErrorMessage = "اسم البنك مطلوب")]
    [MaxLength(100, ErrorMessage = "اسم البنك يجب ألا يتجاوز 100 حرف")]
    public string Name { get; set; }
}

public class OutputModel
{
    public Guid Id { get; set; }
    public string Name { get; set; }
}

public class PreloadModel
{
    /// <summary>
    /// Banks starts as an empty list.
    /// </summary>
    public ICollection<OutputModel> Banks = new List<OutputModel>();
}

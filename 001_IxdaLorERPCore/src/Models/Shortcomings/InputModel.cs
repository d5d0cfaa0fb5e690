/*
 * Holds shortcoming detail strings in a list that starts empty.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Shortcomings;

public class InputModel
{
    public List<string> ShortcomingDetails { get; set; } = new ();
}

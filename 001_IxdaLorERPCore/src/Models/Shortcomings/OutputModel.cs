/*
 * Extends the shortcoming input's list of detail strings with a Guid id and a date.
 */
using System;

namespace IxdaLor.ERP.Core.Models.Shortcomings
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }

        public DateTime Date { get; set; }
    }
}

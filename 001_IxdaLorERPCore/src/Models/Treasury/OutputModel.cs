/*
 * Adds a Guid id, an availability flag and an account Guid to the name.
 */
using System;

namespace IxdaLor.ERP.Core.Models.Treasury
{
    public class OutputModel : InputModel
    {
        public Guid Id { get; set; }

        public bool IsAvailable { get; set; }

        public Guid AccountId { get; set; }
    }
}

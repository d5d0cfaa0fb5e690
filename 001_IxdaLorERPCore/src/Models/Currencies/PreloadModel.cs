/*
 * Currency screen preload. Currencies starts as an empty list, while PaymentMethods is an untyped
 * object that stays null unless assigned.
 */
using System.Collections.Generic;

namespace IxdaLor.ERP.Core.Models.Currencies
{
    public class PreloadModel
    {
        public List<OutputModel> Currencies { get; set; } = new List<OutputModel>();
        public object PaymentMethods { get; set; }
    }
}

/*
 * Currency input: a name, a code and a decimal exchange rate, which is 0 when not set.
 */
namespace IxdaLor.ERP.Core.Models.Currencies
{
    public class InputModel
    {
        public string Name { get; set; }
        public string Code { get; set; }
        public decimal ExchangeRate { get; set; }
    }
}

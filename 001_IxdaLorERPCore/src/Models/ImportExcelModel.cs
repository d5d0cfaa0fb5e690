/*
 * Holds one imported row: a name and two phone number strings.
 */
namespace IxdaLor.ERP.Core.Models
{
    public class ImportExcelModel
    {
        public string Name { get; set; }

        public string PhoneNumber { get; set; }

        public string SecondPhoneNumber { get; set; }
    }
}

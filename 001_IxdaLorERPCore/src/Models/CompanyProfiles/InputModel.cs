/*
 * Carries company profile input: names and notes in two languages, a logo path and a bank account.
 * Every field is nullable.
 */
namespace IxdaLor.ERP.Core.Models.CompanyProfiles
{
    public class InputModel
    {
        public string? Name { get; set; }
        public string? EnglishName { get; set; }
        public string? Note { get; set; }
        public string? EnglishNote { get; set; }

        public string? LogoPath { get; set; }

        public string? BankAccount { get; set; }
    }
}

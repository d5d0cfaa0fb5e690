/*
 * Returns a company profile with the same nullable fields as the input model plus a Guid Id. It
 * repeats those fields rather than inheriting them.
 */
namespace IxdaLor.ERP.Core.Models.CompanyProfiles
{
    public class OutputModel
    {
        public Guid Id { get; set; }
        public string? Name { get; set; }
        public string? EnglishName { get; set; }
        public string? Note { get; set; }
        public string? EnglishNote { get; set; }

        public string? LogoPath { get; set; }

        public string? BankAccount { get; set; }
    }
}

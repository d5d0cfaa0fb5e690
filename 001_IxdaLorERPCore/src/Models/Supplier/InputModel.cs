/*
 * Supplier input: names, owner, number, two phones, Classification, email, start date, note and
 * active flag. The address is held only as a StreetId Guid; country, city and location appear on
 * the output model.
 */
using IxdaLor.ERP.Core.Models.Enums.Supplier;
using System;

namespace IxdaLor.ERP.Core.Models.Supplier
{
    public class InputModel
    {
        public string Name { get; set; }

        public string EnglishName { get; set; }

        public string OwnarName { get; set; }

        public int Number { get; set; }

        public string PhoneNumber { get; set; }

        public string SecondPhoneNumber { get; set; }

        public Classification Classification { get; set; }

        public string Email { get; set; }

        public DateTime StartDate { get; set; }

        public string Note { get; set; }

        public bool IsActive { get; set; }

        public Guid StreetId { get; set; }
    }
}

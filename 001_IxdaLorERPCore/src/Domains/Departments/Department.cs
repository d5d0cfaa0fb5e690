/*
 * Department aggregate whose place in a hierarchy is carried by its Number string. Level is half
 * the Number length, and the parent number is the Number without its last two characters. Modify
 * and SetIsMain change only the name and main flag, so Number and Level stay as set at
 * construction.
 */
using IxdaLor.ERP.Core.Entities;

namespace IxdaLor.ERP.Core.Domains.Departments
{
    public class Department : AggregateRoot
    {
        public string Number { get; private set; } = string.Empty;

        public ICollection<User> Users { get; private set; } = new HashSet<User>();

        public ICollection<Inventory> Inventories { get; private set; } = new HashSet<Inventory>();

        private Department()
        {
            // For EF Core only.
        }

        public Department(string name, string number, bool isMain)
        {
            Name = name;
            Number = number;
            // Integer division, so a five-character number gets Level 2, the same as a
            // four-character one.
            Level = number.Length / 2;
            IsMain = isMain;
        }

        public Department(Guid id, string name, string number, bool isMain)
        {
            Id = id;
            Name = name;
            Number = number;
            Level = number.Length / 2;
            IsMain = isMain;
        }

        public Guid Id { get; private set; }

        public string Name { get; private set; }

        public bool IsMain { get; private set; }

        public int Level { get; private set; }

        public void Modify(string name , bool isMain)
        {
            Name = name;
            IsMain = isMain;
        }

        public void SetIsMain(bool isMain)
        {
            IsMain = isMain;
        }

        public string? GetParentNumber()
        {
            // Levels 0 and 1 have no parent. For example, Number "0102" has Level 2 and yields the
            // parent number "01".
            if (Level <= 1)
                return null;

            string currentNumber = Number;
            return currentNumber.Substring(0, currentNumber.Length - 2);
        }
    }
}

/*
 * A node in the chart-of-accounts tree with a parent, child nodes and the accounts attached to it.
 * Each node's level is computed once in the constructor from the parent's level, so the tree is at
 * most six levels deep.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;

namespace IxdaLor.ERP.Core.Entities.AccountingComponent.BonodAccount
{
    public class AccountsTree : AggregateRoot
    {
        public ICollection<AccountsTree> Childerens { get; private set; } = new HashSet<AccountsTree>();

        public ICollection<Account> Accounts { get; private set; } = new HashSet<Account>();

        private AccountsTree() { }

        public AccountsTree(string name, string number, bool canDelete, AccountNature nature, AccountsTree parent, bool canUserAddAccount = true)
        {
            Name = name;
            Parent = parent;
            Number = number;
            Nature = nature;
            // Parent is assigned above this line because GetAccountTreeLevel reads Parent.Level.
            // With no parent the node is FirstLevel.
            Level = Parent == null ? AccountsTreeLevel.FirstLevel : GetAccountTreeLevel;
            CanDelete = canDelete;
            CanUserAddAccount = canUserAddAccount;
        }

        public Guid Id { get; private set; }
        public string Name { get; private set; }
        public string Number { get; private set; }
        public AccountNature Nature { get; private set; }
        public AccountsTreeLevel Level { get; private set; }
        public bool CanDelete { get; private set; }
        public bool CanUserAddAccount { get; private set; }

        public Guid? ParentId { get; private set; }
        public AccountsTree? Parent { get; private set; }

        /// <summary>
        /// Each case moves one level down. For example, a parent at ThirdLevel gives a child at
        /// FourthLevel. A parent at SixthLevel falls to the default case and throws, which stops
        /// the tree from growing deeper.
        /// </summary>
        private AccountsTreeLevel GetAccountTreeLevel => Parent.Level switch
        {
            AccountsTreeLevel.FirstLevel => AccountsTreeLevel.SecondLevel,
            AccountsTreeLevel.SecondLevel => AccountsTreeLevel.ThirdLevel,
            AccountsTreeLevel.ThirdLevel => AccountsTreeLevel.FourthLevel,
            AccountsTreeLevel.FourthLevel => AccountsTreeLevel.FifthLevel,
            AccountsTreeLevel.FifthLevel => AccountsTreeLevel.SixthLevel,
            _ => throw new InvalidOperationException()
        };

        /// <summary>
        /// Only the name can change after creation. The number, nature and level stay fixed.
        /// </summary>
        public void Modify(string name)
        {
            Name = name;
        }
    }
}

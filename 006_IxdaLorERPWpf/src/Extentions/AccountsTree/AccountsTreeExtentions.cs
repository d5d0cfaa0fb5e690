/*
 * Converts a flat list of account models into a tree of display nodes, handling six account
 * levels. ToTreeViewAsync empties a static root list, then BuildTreeAsync walks the accounts depth
 * first. It creates top-level nodes and hangs each deeper account under the node reached by
 * descending from the roots along its parent's ancestor chain. The static list is shared by every
 * call, so each build has to begin with that clear. Separately, TreeRow and ToTreeRow map one
 * model, and recursively its ParentAccount chain, to a node through a compiled expression tree.
 */
using IxdaLor.ERP.Core.Models.AccountingModels.AccountsTreeModels;
using IxdaLor.ERP.Wpf.ViewModel.AccountsTree;
using System.Collections.ObjectModel;
using System.Linq.Expressions;

namespace IxdaLor.ERP.Wpf.Extentions.AccountsTree
{
    public static class AccountsTreeExtentions
    {
        /// <summary>
        /// Holds the top-level nodes only, since deeper nodes live in their parents' Childreens.
        /// Being static, it keeps its contents between calls until the next clear.
        /// </summary>
        static List<AccountsTreeNode> _accountsTrees = new List<AccountsTreeNode>();
        public static async Task<IEnumerable<AccountsTreeNode>> ToTreeViewAsync(this ICollection<OutputModel> accountsTrees, Guid? parentId = null)
        {
            // Without this clear, roots from an earlier build would stay in the list and be
            // returned again.
            _accountsTrees.Clear();
            return await BuildTreeAsync(accountsTrees);
        }
        /// <summary>
        /// Each call returns the root list, but only the outermost result is used, and recursive
        /// calls are awaited just to attach their subtrees. Nothing here waits on real asynchronous
        /// work, so the whole build completes synchronously.
        /// </summary>
        static async Task<IEnumerable<AccountsTreeNode>> BuildTreeAsync(ICollection<OutputModel> accountsTrees, Guid? parentId = null)
        {
            // The first call passes no parent, so the empty Guid is looked up. When no account has
            // that Id, parentAccounts stays null and the children are the accounts whose ParentId
            // compares equal to null.
            parentId ??= Guid.Empty;
            var parentAccounts = accountsTrees.Where(a => a.Id == parentId).FirstOrDefault();
            // Siblings are processed in ascending Number order, so each Childreens list is filled
            // in that order. An account with no children skips the loop and just returns the
            // roots.
            var childAccounts = accountsTrees
                                        .Where(a => a.ParentId == parentAccounts?.Id)
                                        .OrderBy(a => a.Number);

            if (childAccounts.Any())
                foreach (var account in childAccounts)
                {
                    // A class-level account becomes a new root, and the recursive call below then
                    // builds its children.
                    if (account.Level == Core.Models.Enums.BonodAccount.AccountsTreeLevel.ClassNumber)
                    {
                        var childNode = new AccountsTreeNode()
                        {
                            Id = account.Id,
                            Name = account.Name,
                            Number = account.Number,
                            Nature = account.Nature,
                            Level = account.Level,
                            ParentAccount = default,
                            Childreens = []
                        };
                        if (!_accountsTrees.Contains(childNode))
                            _accountsTrees.Add(childNode);

                        // Recursing before the next sibling makes the walk depth first, so a
                        // parent's node is always in the tree before any of its children looks for
                        // it.
                        await BuildTreeAsync(accountsTrees, account.Id);
                    }
                    else if (account.Level == Core.Models.Enums.BonodAccount.AccountsTreeLevel.HeadNumber)
                    {
                        // A head account hangs directly under a root, found by matching its
                        // ParentId against the root list.
                        var parent = _accountsTrees.Where(a => a.Id == account.ParentId).FirstOrDefault();
                        parent.Childreens
                            .Add(new AccountsTreeNode()
                            {
                                Id = account.Id,
                                Name = account.Name,
                                Number = account.Number,
                                Nature = account.Nature,
                                Level = account.Level,
                                ParentAccount = parent,
                                Childreens = []
                            });

                        await BuildTreeAsync(accountsTrees, account.Id);

                    }
                    else if (account.Level == Core.Models.Enums.BonodAccount.AccountsTreeLevel.SubHeadNumber)
                    {
                        // Deeper nodes are not in the root list, so the search descends from the
                        // root using the ancestor Ids that parentAccounts (this recursion's parent
                        // model) exposes through ParentAccount. For a sub-head under head H under
                        // class C, C is found among the roots, then H among C's children. This
                        // needs every model's ParentAccount chain filled up to the root, and a
                        // missing link or an unmatched Id makes the next dereference throw
                        // NullReferenceException.
                        var parent = _accountsTrees.Where(a => a.Id == parentAccounts.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.Id).FirstOrDefault();

                        parent.Childreens
                            .Add(new AccountsTreeNode()
                            {
                                Id = account.Id,
                                Name = account.Name,
                                Number = account.Number,
                                Nature = account.Nature,
                                Level = account.Level,
                                ParentAccount = parent,
                                Childreens = []
                            });

                        await BuildTreeAsync(accountsTrees, account.Id);
                    }
                    else if (account.Level == Core.Models.Enums.BonodAccount.AccountsTreeLevel.DetailNumber)
                    {
                        // Same descent one level deeper: the root is two ParentAccount hops above
                        // parentAccounts, then two child lookups reach its node.
                        var parent = _accountsTrees.Where(a => a.Id == parentAccounts.ParentAccount.ParentAccount.Id).FirstOrDefault(); ;
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.Id).FirstOrDefault();

                        parent.Childreens
                            .Add(new AccountsTreeNode()
                            {
                                Id = account.Id,
                                Name = account.Name,
                                Number = account.Number,
                                Nature = account.Nature,
                                Level = account.Level,
                                ParentAccount = parent,
                                Childreens = []
                            });

                        await BuildTreeAsync(accountsTrees, account.Id);
                    }
                    else if (account.Level == Core.Models.Enums.BonodAccount.AccountsTreeLevel.PurposeNumber)
                    {
                        // The root is three hops above parentAccounts, then three child lookups
                        // reach the parent node.
                        var parent = _accountsTrees.Where(a => a.Id == parentAccounts.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.ParentAccount.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.Id).FirstOrDefault();

                        parent.Childreens
                            .Add(new AccountsTreeNode()
                            {
                                Id = account.Id,
                                Name = account.Name,
                                Number = account.Number,
                                Nature = account.Nature,
                                Level = account.Level,
                                ParentAccount = parent,
                                Childreens = []
                            });

                        await BuildTreeAsync(accountsTrees, account.Id);
                    }
                    else if (account.Level == Core.Models.Enums.BonodAccount.AccountsTreeLevel.SubPurpose)
                    {
                        // Deepest handled level: the root is four hops up, then four child lookups
                        // reach the parent node.
                        var parent = _accountsTrees.Where(a => a.Id == parentAccounts.ParentAccount.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.ParentAccount.ParentAccount.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.ParentAccount.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.ParentAccount.Id).FirstOrDefault();
                        parent = parent.Childreens.Where(a => a.Id == parentAccounts.Id).FirstOrDefault();

                        parent.Childreens
                            .Add(new AccountsTreeNode()
                            {
                                Id = account.Id,
                                Name = account.Name,
                                Number = account.Number,
                                Nature = account.Nature,
                                Level = account.Level,
                                ParentAccount = parent,
                                Childreens = []
                            });

                        await BuildTreeAsync(accountsTrees, account.Id);
                    }
                    else
                    {
                        // Any level outside the six above ends the whole build with this
                        // exception, and the static list keeps its partial contents until the next
                        // clear.
                        throw new Exception($"The account level is not valid.");
                    }
                }

            // ToList hands back a copy of the root list, so a later clear does not empty a
            // returned result, though both lists hold the same node objects.
            return await Task.FromResult(_accountsTrees.ToList());
        }

        /// <summary>
        /// Builds, on every get, an expression equal to model =&gt; new AccountsTreeNode with Id,
        /// Name, Number, Nature and Level copied, ParentAccount mapped recursively and Childreens
        /// set to an empty ObservableCollection.
        /// </summary>
        public static Expression<Func<OutputModel, AccountsTreeNode>> TreeRow
        {
            get
            {
                var param = Expression.Parameter(typeof(OutputModel), "model");
                // Name is read through InputModel's property info, which Expression.Property
                // accepts only if OutputModel has that property through InputModel, otherwise it
                // throws ArgumentException. The ParentAccount binding is a conditional: null for a
                // model without a parent, otherwise a call to ToTreeRow on the parent.
                var expression = Expression.Lambda<Func<OutputModel, AccountsTreeNode>>(
                    Expression.MemberInit(
                        Expression.New(typeof(AccountsTreeNode)),
                        Expression.Bind(typeof(AccountsTreeNode).GetProperty(nameof(AccountsTreeNode.Id)),
                            Expression.Property(param, typeof(OutputModel).GetProperty(nameof(OutputModel.Id)))),
                        Expression.Bind(typeof(AccountsTreeNode).GetProperty(nameof(AccountsTreeNode.Name)),
                            Expression.Property(param, typeof(InputModel).GetProperty(nameof(InputModel.Name)))),
                        Expression.Bind(typeof(AccountsTreeNode).GetProperty(nameof(AccountsTreeNode.Number)),
                            Expression.Property(param, typeof(OutputModel).GetProperty(nameof(OutputModel.Number)))),
                        Expression.Bind(typeof(AccountsTreeNode).GetProperty(nameof(AccountsTreeNode.Nature)),
                            Expression.Property(param, typeof(OutputModel).GetProperty(nameof(OutputModel.Nature)))),
                        Expression.Bind(typeof(AccountsTreeNode).GetProperty(nameof(AccountsTreeNode.Level)),
                            Expression.Property(param, typeof(OutputModel).GetProperty(nameof(OutputModel.Level)))),
                        Expression.Bind(typeof(AccountsTreeNode).GetProperty(nameof(AccountsTreeNode.ParentAccount)),
                            Expression.Condition(
                                Expression.Equal(
                                    Expression.Property(param, typeof(OutputModel).GetProperty(nameof(OutputModel.ParentAccount))),
                                    Expression.Constant(null)),
                                Expression.Constant(null, typeof(AccountsTreeNode)),
                                Expression.Call(null, typeof(AccountsTreeExtentions).GetMethod(nameof(ToTreeRow)), Expression.Property(param, typeof(OutputModel).GetProperty(nameof(OutputModel.ParentAccount))))
                            )
                        ),
                        Expression.Bind(typeof(AccountsTreeNode).GetProperty(nameof(AccountsTreeNode.Childreens)),
                            Expression.New(typeof(ObservableCollection<AccountsTreeNode>)))
                    ),
                    param);

                return expression;
            }
        }
        /// <summary>
        /// Each call rebuilds and compiles TreeRow, and the compiled code calls ToTreeRow again for
        /// the parent. A model with a parent and a grandparent therefore causes three compilations
        /// and yields a three-node ParentAccount chain, all with empty Childreens.
        /// </summary>
        public static AccountsTreeNode ToTreeRow(this OutputModel model) => TreeRow.Compile().Invoke(model);
    }
}

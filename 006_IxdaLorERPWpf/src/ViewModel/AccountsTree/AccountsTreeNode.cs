/*
 * Represents one bindable node in the chart-of-accounts tree, linked up to its parent and down to
 * its children. Name is shown together with the account number, and the nature and level enums are
 * turned into localized labels from Titles. IsSelected and IsExpanded hold the node's state in a
 * tree view. Parent and child links are separate properties, and neither setter updates the other
 * side.
 */
using IxdaLor.ERP.Core.Models.Enums.BonodAccount;
using TalroNex.MVVM.ViewModel;
using System;
using System.Collections.ObjectModel;
using Titles = IxdaLor.ERP.Core.Resources.Titles;

namespace IxdaLor.ERP.Wpf.ViewModel.AccountsTree
{
    public class AccountsTreeNode : NotifyPropertyChanged
    {
        public Guid Id { get; set; }
        private string _name = default!;
        public string Name
        {
            // Joins the stored name and number, for example "Cash" and "101" give "Cash | 101". A
            // null number leaves "Cash | ".
            get => $"{_name} | {Number}";
            set
            {
                _name = value;
                OnPropertyChange(this, nameof(Name));
            }
        }

        private string? _number;
        public string? Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange(this, nameof(Number));
            }
        }

        private AccountNature _nature;  //1debtor = مدين 2creditor = دائن
        public AccountNature Nature
        {
            get => _nature;
            set
            {
                _nature = value;
                // The notice names StrNature, so bindings to the label text refresh when the
                // nature changes.
                this.OnPropertyChange(this, nameof(StrNature));
            }
        }
        public string? StrNature
        {
            // Values other than Debtor or Creditor give null, so the bound label shows nothing.
            get => Nature switch
            {
                AccountNature.Debtor => Titles.Debtor,
                AccountNature.Creditor => Titles.Creditor,
                _ => null,
            };
        }

        private AccountsTreeLevel _level;   //1"المستوي الأول", 2"المستوي الثاني", 3"المستوي الثالث"
        public AccountsTreeLevel Level
        {
            get => _level;
            set
            {
                _level = value;
                // Notifies StrLevel so the displayed level text follows the enum. Only the three
                // defined levels map to text.
                this.OnPropertyChange(this, nameof(StrLevel));
            }
        }
        public string? StrLevel
        {
            get => Level switch
            {
                AccountsTreeLevel.FirstLevel => Titles.FirstLevel,
                AccountsTreeLevel.SecondLevel => Titles.SecondLevel,
                AccountsTreeLevel.ThirdLevel => Titles.ThirdLevel,
                _ => null,
            };
        }

        private AccountsTreeNode? _parentAccount;
        public AccountsTreeNode? ParentAccount
        {
            get => _parentAccount;
            set
            {
                // Setting the parent does not add this node to the parent's Childreens; callers
                // keep both links consistent.
                _parentAccount = value;
                this.OnPropertyChange(this, nameof(ParentAccount));
            }
        }

        private ObservableCollection<AccountsTreeNode> _childreens = new ObservableCollection<AccountsTreeNode>();
        public ObservableCollection<AccountsTreeNode> Childreens
        {
            get => _childreens;
            set
            {
                _childreens = value;
                this.OnPropertyChange(this, nameof(Childreens));
            }
        }

        private bool isSelected;
        public bool IsSelected
        {
            get => isSelected;
            set
            {
                isSelected = value;
                OnPropertyChange(this, nameof(IsSelected));
            }
        }

        /// <summary>
        /// Defaults to true, so a newly built tree shows every node expanded.
        /// </summary>
        private bool isExpanded = true;
        public bool IsExpanded
        {
            get => isExpanded;
            set
            {
                isExpanded = value;
                OnPropertyChange(this, nameof(IsExpanded));
            }
        }
    }
}

using System.Collections.ObjectModel;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Departments
{
    /// <summary>
    /// Represents a node in a hierarchical department tree used by WPF TreeView controls.
    /// Implements INotifyPropertyChanged via NotifyPropertyChanged for data binding.
    /// </summary>
    public class DepartmentNode : NotifyPropertyChanged
    {
        /// <summary>
        /// Nodes are built from Number: each level adds two digits, so the parent is found by
        /// cutting the last two.
        /// </summary>
        private bool _isSelected;

        /// <summary>Department unique identifier (Guid).</summary>
        public Guid Id { get; init; }

        /// <summary>Display name of the department.</summary>
        public string Name { get; init; } = string.Empty;

        /// <summary>Hierarchical number, two digits per level (e.g. "0101").</summary>
        public string Number { get; init; } = string.Empty;

        /// <summary>Header text for the TreeView node: "{Number} — {Name}".</summary>
        public string Display => $"{Number} — {Name}";

        /// <summary>Nesting depth (1 = level-1, 2 = level-2, 3 = level-3).</summary>
        public int Level { get; init; }

        /// <summary>True when this node represents a top-level parent department (Level 1 / IsMain).</summary>
        public bool IsMain { get; init; }

        /// <summary>Number of the parent department.</summary>
        public string ParentNumber { get; init; }

        /// <summary>
        /// Parent portion of <see cref="Number"/> (all digits except last 2).
        /// For "0101": ParentPrefix = "01". For "01": ParentPrefix = "" (top-level).
        /// </summary>
        public string ParentPrefix => Number.Length > 2 ? Number[..^2] : string.Empty;

        /// <summary>
        /// Own display segment = last 2 digits of <see cref="Number"/>.
        /// For "0101": OwnSuffix = "01". For "01": OwnSuffix = "01".
        /// Each level adds another 2 digits (e.g. "010101").
        /// </summary>
        public string OwnSuffix => Number.Length >= 2 ? Number[^2..] : Number;

        /// <summary>Whether this node is expanded in the TreeView.</summary>
        public bool IsExpanded
        {
            get => _isExpanded;
            set { _isExpanded = value; OnPropertyChange(); }
        }

        /// <summary>Whether this node is currently selected in the TreeView.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                OnPropertyChange();
            }
        }

        /// <summary>Full ancestor breadcrumb path.</summary>
        public string BreadcrumbPath { get; set; } = string.Empty;

        /// <summary>Child nodes nested beneath this node.</summary>
        public ObservableCollection<DepartmentNode> Children { get; } = new ObservableCollection<DepartmentNode>();

        /// <summary>
        /// Nodes start expanded, so the whole tree is open when it is first shown.
        /// </summary>
        private bool _isExpanded = true;
    }
}

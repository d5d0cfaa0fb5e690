/*
 * Holds one manufacturing process as a row in the process list grid: its Id, number, date, note,
 * status, inventory, user, and counts of raw-material and finished-product lines. SearchAsync in
 * the list view model fills these from the search result. GetProcessDetailsById uses the Id to
 * fetch the detail lines. StatusName is derived from Status through localized resource texts
 * rather than stored, so its setter matters only for status values outside the four known ones.
 */
using IxdaLor.ERP.Core.Models.Enums;
using ManufacturingProcess = IxdaLor.ERP.Core.Models.Enums.ManufacturingProcess;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.ManufacturingProcesses
{
    public class ManufacturingGridRow : NotifyPropertyChanged
    {
        /// <summary>
        /// A plain auto-property with no change notice; it is set once when the row is built.
        /// </summary>
        public Guid Id { get; set; }

        private int _number;
        public int Number
        {
            get => _number;
            set
            {
                _number = value;
                OnPropertyChange();
            }
        }

        private DateTime _date;
        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChange();
            }
        }

        private string? _note;
        public string? Note
        {
            get => _note;
            set
            {
                _note = value;
                OnPropertyChange();
            }
        }

        private ManufacturingProcess.ProcessStatus _status;
        public ManufacturingProcess.ProcessStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChange();
                // StatusName depends on Status, so both are announced.
                OnPropertyChange(nameof(StatusName));
            }
        }

        private string? _statusName;
        public string? StatusName
        {
            get
            {
                // Draft, InProgress, Completed and Cancelled map to resource keys; any other value
                // shows the text last set through the setter, or empty. SearchAsync copies
                // StatusName from the server, so that text appears only for such other values.
                return Status switch
                {
                    ManufacturingProcess.ProcessStatus.Draft => Localization.TranslationSource.Instance["StatusDraft"],
                    ManufacturingProcess.ProcessStatus.InProgress => Localization.TranslationSource.Instance["StatusInProgress"],
                    ManufacturingProcess.ProcessStatus.Completed => Localization.TranslationSource.Instance["StatusCompleted"],
                    ManufacturingProcess.ProcessStatus.Cancelled => Localization.TranslationSource.Instance["StatusCancelled"],
                    _ => _statusName ?? ""
                };
            }
            set
            {
                _statusName = value;
                // The setter raises a notice, yet for the four known statuses the getter still
                // returns the localized text.
                OnPropertyChange(nameof(StatusName));
            }
        }

        private string? _inventoryName;
        public string? InventoryName
        {
            get => _inventoryName;
            set
            {
                _inventoryName = value;
                OnPropertyChange();
            }
        }

        private string? _userName;
        public string? UserName
        {
            get => _userName;
            set
            {
                _userName = value;
                OnPropertyChange();
            }
        }

        /// <summary>
        /// Both counts come as given from the search result; nothing here recomputes them from
        /// detail rows.
        /// </summary>
        private int _rawMaterialsCount;
        public int RawMaterialsCount
        {
            get => _rawMaterialsCount;
            set
            {
                _rawMaterialsCount = value;
                OnPropertyChange();
            }
        }

        private int _finishedProductsCount;
        public int FinishedProductsCount
        {
            get => _finishedProductsCount;
            set
            {
                _finishedProductsCount = value;
                OnPropertyChange();
            }
        }
    }
}

/*
 * Backs the batch picker dialog by wrapping the supplied rows, listening to each row's quantity
 * changes and keeping a running total that it checks against the requested quantity. The
 * constructor seeds the quantities with an earliest-expiry split. The commands let the user
 * reapply that split, apply the reverse order, or zero every row. Confirming is allowed only when
 * the total matches exactly and no row exceeds its available stock. It then copies the non-zero
 * rows into Result as picks, sets Confirmed and raises RequestClose so the view can close the
 * window.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Input;
using IxdaLor.ERP.Core.Models.SalesInvoice;
using IxdaLor.ERP.Core.Extension;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.BatchSelection
{
    public class BatchSelectionViewModel : NotifyPropertyChanged
    {
        private decimal _totalSelected;

        public BatchSelectionViewModel(
            string itemName,
            string measureUnitName,
            decimal requestedQuantity,
            IEnumerable<BatchSelectionRow> batches)
        {
            ItemName = itemName;
            MeasureUnitName = measureUnitName;
            RequestedQuantity = requestedQuantity;

            Batches = new ObservableCollection<BatchSelectionRow>(batches);
            foreach (BatchSelectionRow b in Batches)
            {
                // Subscribing before the seed below means each quantity the seed writes already
                // updates the total.
                b.PropertyChanged += OnRowPropertyChanged;
            }

            // Seed an FEFO (First Expire, First Out) suggestion so the user
            // starts from a default rather than empty rows.
            ApplyFefo();
            // Still needed when the seed changes no row, because a row setter given its current
            // value raises nothing and the total would stay unset.
            RecalculateTotal();

            AutoFefoCommand = new RelayCommand(() => { ApplyFefo(); RecalculateTotal(); });
            AutoFifoCommand = new RelayCommand(() => { ApplyFifo(); RecalculateTotal(); });
            ClearCommand = new RelayCommand(() =>
            {
                foreach (BatchSelectionRow r in Batches) r.SelectedQuantity = 0;
                RecalculateTotal();
            });

            // Confirm stays disabled until IsValid holds, and RecalculateTotal prompts a re-query
            // after each change.
            ConfirmCommand = new RelayCommand(Confirm, () => IsValid);
            CancelCommand = new RelayCommand(Cancel);
        }

        public string ItemName { get; }

        public string MeasureUnitName { get; }

        public decimal RequestedQuantity { get; }

        public ObservableCollection<BatchSelectionRow> Batches { get; }

        public decimal TotalSelected
        {
            get => _totalSelected.TrimDecimal();
            private set
            {
                _totalSelected = value;
                OnPropertyChange();
                OnPropertyChange(nameof(IsValid));
                OnPropertyChange(nameof(IsExact));
                OnPropertyChange(nameof(IsOver));
                // IsValid, IsExact, IsOver and StatusText all derive from the total, so each is
                // re-announced whenever the total changes.
                OnPropertyChange(nameof(StatusText));
            }
        }

        /// <summary>
        /// Uses exact decimal equality with no tolerance, so requesting 10 and selecting 9.999 is
        /// not exact.
        /// </summary>
        public bool IsExact => TotalSelected == RequestedQuantity;

        public bool IsOver => TotalSelected > RequestedQuantity;

        public bool HasOverAvailable => Batches.Any(b => b.IsOverAvailable);

        public bool IsValid => IsExact && !HasOverAvailable;

        public string StatusText
        {
            get
            {
                // Order matters here. A row over its available stock wins over an exact or
                // over-requested total, and the remaining-quantity message is the fallback: 10
                // requested with 7 selected formats 3.
                if (HasOverAvailable)
                    return Localization.TranslationSource.Instance["BatchQuantityExceedsAvailable"];
                if (IsExact)
                    return Localization.TranslationSource.Instance["BatchQuantityExactMatch"];
                if (IsOver)
                    return Localization.TranslationSource.Instance["BatchQuantityOverRequested"];
                return string.Format(Localization.TranslationSource.Instance["BatchQuantityRemainingFormat"], (RequestedQuantity - TotalSelected));
            }
        }

        public ICommand AutoFefoCommand { get; }

        public ICommand AutoFifoCommand { get; }

        public ICommand ClearCommand { get; }

        public ICommand ConfirmCommand { get; }

        public ICommand CancelCommand { get; }

        public bool Confirmed { get; private set; }

        public event System.Action? RequestClose;

        public System.Collections.Generic.List<BatchPick> Result { get; } = new();

        private void OnRowPropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(BatchSelectionRow.SelectedQuantity))
            {
                RecalculateTotal();
            }
        }

        private void RecalculateTotal()
        {
            TotalSelected = Batches.Sum(b => b.SelectedQuantity);
            // Asks WPF to re-evaluate command availability so Confirm reflects the new IsValid
            // value.
            System.Windows.Input.CommandManager.InvalidateRequerySuggested();
        }

        private void ApplyFefo()
        {
            // FEFO: earliest expiry first; batches without an expiry date go
            // last so the seed still distributes the demand across batches.
            List<BatchSelectionRow> ordered = Batches
                .OrderByDescending(b => b.ExpiryDate.HasValue)
                .ThenBy(b => b.ExpiryDate)
                .ToList();
            DistributeOrdered(ordered);
        }

        private void ApplyFifo()
        {
            // Latest expiry first among dated batches; batches without an
            // expiry date go last in their original order.
            List<BatchSelectionRow> ordered = Batches
                .OrderByDescending(b => b.ExpiryDate.HasValue)
                .ThenByDescending(b => b.ExpiryDate)
                .ToList();
            DistributeOrdered(ordered);
        }

        private void DistributeOrdered(List<BatchSelectionRow> ordered)
        {
            // Fills greedily in the given order. With 10 requested and availabilities of 4, 3 and
            // 8, the rows get 4, 3 and 3, and any later rows get 0. If all stock together is below
            // the request, every row takes its full amount and the total stays short, so Confirm
            // remains disabled.
            decimal remaining = RequestedQuantity;
            foreach (BatchSelectionRow row in ordered)
            {
                if (remaining <= 0)
                {
                    row.SelectedQuantity = 0;
                    continue;
                }

                decimal take = Math.Min(row.AvailableQuantity, remaining);
                row.SelectedQuantity = take;
                remaining -= take;
            }
        }

        private void Confirm()
        {
            // Guards the result even if Confirm is invoked while the selection is invalid.
            if (!IsValid)
            {
                return;
            }

            // Result is rebuilt on each confirm and holds one pick per row with a positive
            // quantity.
            Result.Clear();
            foreach (BatchSelectionRow row in Batches.Where(b => b.SelectedQuantity > 0))
            {
                Result.Add(new BatchPick(row.InventoryDetailId, row.SelectedQuantity));
            }

            Confirmed = true;
            RequestClose?.Invoke();
        }

        private void Cancel()
        {
            Confirmed = false;
            // Cancel leaves no picks behind for the caller.
            Result.Clear();
            RequestClose?.Invoke();
        }
    }
}

/*
 * Holds paging state for a list: current page, page size and total row count, plus the derived
 * page count and navigation flags. Each navigation or page size change updates state before
 * calling the reload callback, so the callback sees the new values. UpdateTotal and
 * ResetToFirstPage change state without reloading. Every change goes through NotifyChanged, which
 * raises all bindable properties and command states together.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.Controls.Pagination
{
    public sealed class PaginationState : NotifyPropertyChanged
    {
        public static readonly int[] DefaultPageSizeOptions = [25, 50, 100, 250];
        public const int DefaultPageSize = 25;
        public const int MaxPageSize = 1000;

        /// <summary>
        /// Called after each navigation and each change of page size; the constructor rejects null.
        /// </summary>
        private readonly Func<Task> _reloadAsync;
        private int _totalRows;
        private int _currentPage = 1;
        private int _pageSize = DefaultPageSize;

        public int[] PageSizeOptions { get; } = DefaultPageSizeOptions;

        public PaginationState(Func<Task> reloadAsync)
        {
            _reloadAsync = reloadAsync ?? throw new ArgumentNullException(nameof(reloadAsync));
            // First and Previous share CanGoPrevious, and Next and Last share CanGoNext, so each
            // pair is enabled together.
            FirstPageCommand = new RelayCommand(GoToFirstAsync, () => CanGoPrevious);
            PreviousPageCommand = new RelayCommand(GoToPreviousAsync, () => CanGoPrevious);
            NextPageCommand = new RelayCommand(GoToNextAsync, () => CanGoNext);
            LastPageCommand = new RelayCommand(GoToLastAsync, () => CanGoNext);
        }

        public int CurrentPage
        {
            get => _currentPage;
            private set
            {
                // Values below 1 become 1. There is no upper clamp here, so the callers bound the
                // page by TotalPages first.
                _currentPage = value < 1 ? 1 : value;
                NotifyChanged();
            }
        }

        public int PageSize
        {
            get => _pageSize;
            set
            {
                // Zero or a negative size falls back to 25, and sizes above 1000 become 1000: 0
                // gives 25, 5000 gives 1000.
                var normalized = value <= 0 ? DefaultPageSize : (value > MaxPageSize ? MaxPageSize : value);
                if (_pageSize == normalized)
                {
                    // An unchanged size still notifies, so bound controls read back the normalized
                    // value.
                    NotifyChanged();
                    return;
                }
                _pageSize = normalized;
                // A new size returns to page 1 because the old page number may exceed the new page
                // count. The reload is started without being awaited.
                _currentPage = 1;
                NotifyChanged();
                _ = _reloadAsync();
            }
        }

        public int TotalRows => _totalRows;

        public int TotalPages
        {
            get
            {
                if (_pageSize <= 0) return 1;
                // Ceiling with a floor of 1: 101 rows at 25 per page gives 5 pages, and 0 rows
                // gives 1.
                return Math.Max((int)Math.Ceiling((double)_totalRows / _pageSize), 1);
            }
        }

        public bool CanGoNext => CurrentPage < TotalPages;
        public bool CanGoPrevious => CurrentPage > 1;

        public RelayCommand FirstPageCommand { get; }
        public RelayCommand PreviousPageCommand { get; }
        public RelayCommand NextPageCommand { get; }
        public RelayCommand LastPageCommand { get; }

        public void UpdateTotal(int total)
        {
            // Negative totals become 0. CurrentPage is not adjusted and nothing is reloaded.
            _totalRows = total < 0 ? 0 : total;
            NotifyChanged();
        }

        public void ResetToFirstPage()
        {
            _currentPage = 1;
            NotifyChanged();
        }

        private async Task GoToFirstAsync()
        {
            if (!CanGoPrevious) return;
            CurrentPage = 1;
            await _reloadAsync();
        }

        private async Task GoToPreviousAsync()
        {
            if (!CanGoPrevious) return;
            CurrentPage = CurrentPage - 1;
            await _reloadAsync();
        }

        private async Task GoToNextAsync()
        {
            if (!CanGoNext) return;
            CurrentPage = CurrentPage + 1;
            await _reloadAsync();
        }

        private async Task GoToLastAsync()
        {
            if (!CanGoNext) return;
            CurrentPage = Math.Max(TotalPages, 1);
            await _reloadAsync();
        }

        public async Task GoToPageAsync(int page)
        {
            // A request outside 1..TotalPages is clamped: page 0 goes to 1, and page 9 of 5 goes
            // to 5. A request for the current page only notifies, so a typed number is replaced by
            // the actual page without a reload.
            var totalPages = Math.Max(TotalPages, 1);
            var target = page < 1 ? 1 : (page > totalPages ? totalPages : page);
            if (target == CurrentPage)
            {
                NotifyChanged();
                return;
            }
            CurrentPage = target;
            await _reloadAsync();
        }

        private void NotifyChanged()
        {
            // Every property is raised because they depend on one another. CanExecuteChanged on
            // each command, plus the CommandManager requery, refreshes the enabled state of
            // command sources.
            OnPropertyChange(this, nameof(CurrentPage));
            OnPropertyChange(this, nameof(PageSize));
            OnPropertyChange(this, nameof(TotalRows));
            OnPropertyChange(this, nameof(TotalPages));
            OnPropertyChange(this, nameof(CanGoNext));
            OnPropertyChange(this, nameof(CanGoPrevious));
            FirstPageCommand.RaiseCanExecuteChanged();
            PreviousPageCommand.RaiseCanExecuteChanged();
            NextPageCommand.RaiseCanExecuteChanged();
            LastPageCommand.RaiseCanExecuteChanged();
            CommandManager.InvalidateRequerySuggested();
        }
    }
}

/*
 * Describes one shortcoming record in the list grid, holding its Id and Date. StrDate formats Date
 * as a short date in the current culture, and the Date setter raises StrDate so the shown text
 * follows changes.
 */
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.Shortcomings
{
    public class ShortcomingGridRow : NotifyPropertyChanged
    {
        private Guid _id;
        private DateTime _date;

        public Guid Id
        {
            get => _id;
            set
            {
                _id = value;
                OnPropertyChange(this, nameof(Id));
            }
        }

        public DateTime Date
        {
            get => _date;
            set
            {
                _date = value;
                OnPropertyChange(this, nameof(Date));
                OnPropertyChange(this, nameof(StrDate));
            }
        }

        public string StrDate
        {
            get => Date.ToShortDateString();
        }
    }
}

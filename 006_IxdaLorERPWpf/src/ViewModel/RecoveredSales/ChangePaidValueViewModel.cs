/*
 * Drives an on-screen keypad for entering a new paid amount. Each key press comes in through
 * KeyBoardCommand and NumericScreenHelper merges it into the NewPaidValue text. That text is then
 * parsed into DecimalNewPaidValue, so the displayed string and the numeric value change together
 * on every press.
 */
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredSales
{
    public class ChangePaidValueViewModel: NotifyPropertyChanged
    {
        public ChangePaidValueViewModel()
        {
            KeyBoardCommand = new RelayCommand<string>(KeyBoardHandel);
        }
        public RelayCommand<string> KeyBoardCommand { get;}
        private decimal _decimalNewPaidValue;
        private string _newPaidValue = "0";

        public string NewPaidValue
        {
            get { return _newPaidValue; }
            set { _newPaidValue = value; OnPropertyChange(this, nameof(NewPaidValue)); }
        }
        public decimal DecimalNewPaidValue
        {
            get { return _decimalNewPaidValue; }
            set { _decimalNewPaidValue = value; OnPropertyChange(this, nameof(DecimalNewPaidValue)); }
        }

        private async Task KeyBoardHandel(string input)
        {
            // The text must be updated first, because the decimal on the next line is parsed from
            // the new text and not from the key itself.
            NewPaidValue = NumericScreenHelper.AddNewInput(NewPaidValue, input, true);
            DecimalNewPaidValue = NumericScreenHelper.ConvertToDecimal(NewPaidValue);
            await Task.CompletedTask;
        }

    }
}

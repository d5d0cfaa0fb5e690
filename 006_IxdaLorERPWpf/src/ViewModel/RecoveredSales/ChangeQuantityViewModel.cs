/*
 * Drives an on-screen keypad for entering a new quantity. Each key press comes in through
 * KeyBoardCommand and NumericScreenHelper merges it into the NewQuantity text. That text is then
 * parsed into IntegerNewQuantity, so the displayed string and the integer stay in step.
 */
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using TalroNex.MVVM.ViewModel;

namespace IxdaLor.ERP.Wpf.ViewModel.RecoveredSales
{
    public class ChangeQuantityViewModel: NotifyPropertyChanged
    {
        public ChangeQuantityViewModel()
        {
            KeyBoardCommand = new RelayCommand<string>(KeyBoardHandel); 
        }
        public RelayCommand<string> KeyBoardCommand { get;}
        private int _integerNewQuantity;
        private string _newQuantity = "0";

        public string NewQuantity
        {
            get { return _newQuantity; }
            set { _newQuantity = value; OnPropertyChange(this, nameof(NewQuantity)); }
        }
        public int IntegerNewQuantity
        {
            get { return _integerNewQuantity; }
            set { _integerNewQuantity = value; OnPropertyChange(this, nameof(IntegerNewQuantity)); }
        }

        private async Task KeyBoardHandel(string input)
        {
            NewQuantity = NumericScreenHelper.AddNewInput(NewQuantity, input, true);
            // The integer is taken from the text just updated above, so swapping these two lines
            // would leave it one key press behind.
            IntegerNewQuantity = NumericScreenHelper.ConvertToInt(NewQuantity);
            await Task.CompletedTask;

        }

    }
}

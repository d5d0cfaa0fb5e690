/*
 * Keeps the paid amount being typed on an on-screen numeric keypad as both display text and a
 * decimal value. KeyBoardCommand sends each key to KeyBoardHandel. That method passes the current
 * text and the key to NumericScreenHelper.AddNewInput, stores the result in NewPaidValue, and then
 * converts that text into DecimalNewPaidValue. Each property setter raises its own change
 * notification, so both properties stay current for bindings after every key.
 */
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using TalroNex.MVVM.ViewModel;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice
{
    public class ChangePaidValueViewModel : NotifyPropertyChanged
    {
        public ChangePaidValueViewModel()
        {
            KeyBoardCommand = new RelayCommand<string>(KeyBoardHandel);
        }

        /// <summary>
        /// The text begins as "0", which matches the decimal field's default value of 0.
        /// </summary>
        private string _newPaidValue = "0";
        private decimal _decimalNewPaidValue;

        public RelayCommand<string> KeyBoardCommand { get; }

        public string NewPaidValue
        {
            get { return _newPaidValue; }
            set
            {
                _newPaidValue = value;
                OnPropertyChange(this, "NewPaidValue");
            }
        }
        public decimal DecimalNewPaidValue
        {
            get { return _decimalNewPaidValue; }
            set
            {
                _decimalNewPaidValue = value;
                OnPropertyChange(this, "DecimalNewPaidValue");
            }
        }

        private async Task KeyBoardHandel(string input)
        {
            NewPaidValue = NumericScreenHelper.AddNewInput(NewPaidValue,input, true);

            // The conversion must run after NewPaidValue is reassigned so that it reads the text
            // that includes this key.
            DecimalNewPaidValue = NumericScreenHelper.ConvertToDecimal(NewPaidValue);
            // No asynchronous work happens here, and the await only fits the async Task signature
            // the command is built with.
            await Task.CompletedTask;
        }
    }
}

/*
 * Keeps a new price being typed on an on-screen numeric keypad as display text and as a decimal.
 * KeyBoardCommand sends each key to KeyBoardHandel. That method combines the current NewPrice text
 * with the key through NumericScreenHelper.AddNewInput and stores the result. It then sets
 * DecimalNewPrice from that text, and each property raises its own change notification.
 */
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using TalroNex.MVVM.ViewModel;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice
{
    public class ChangePriceViewModel : NotifyPropertyChanged
    {
        public ChangePriceViewModel()
        {
            // The predicate a => true means the command can always execute, whatever parameter it
            // receives.
            KeyBoardCommand = new RelayCommand<string>(KeyBoardHandel, a => true);
        }

        /// <summary>
        /// The text starts as "0", which matches the default 0 held in decimalNewPrice.
        /// </summary>
        private string _newPrice = "0";
        private decimal decimalNewPrice;


        public RelayCommand<string> KeyBoardCommand { get; }

        public decimal DecimalNewPrice
        {
            get { return decimalNewPrice; }
            set
            {
                decimalNewPrice = value;
                OnPropertyChange(this, "DecimalNewPrice");
            }
        }
        public string NewPrice
        {
            get { return _newPrice; }
            set
            {
                _newPrice = value;
                OnPropertyChange(this, "NewPrice");
            }
        }

        private async Task KeyBoardHandel(string input)
        {
            NewPrice = NumericScreenHelper.AddNewInput(NewPrice,input, true);

            // This reads NewPrice after the line above has updated it, so the decimal always
            // reflects the latest text.
            DecimalNewPrice = NumericScreenHelper.ConvertToDecimal(NewPrice);
            await Task.CompletedTask;
        }
    }
}

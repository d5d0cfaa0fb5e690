/*
 * Keeps the discount being typed on an on-screen numeric keypad in two forms: the text shown on
 * screen and its decimal value. Each key press comes in through KeyBoardCommand and goes to
 * KeyBoardHandel. That method passes the current text and the key to
 * NumericScreenHelper.AddNewInput and stores the returned text in NewDiscount. It then converts
 * that text into DecimalNewDiscount, so each key press raises a change notification for both
 * properties.
 */
using IxdaLor.ERP.Wpf.Localization;
using IxdaLor.ERP.Wpf.Helpers.NumericScreenHelper;
using TalroNex.MVVM.ViewModel;
using System.Threading.Tasks;

namespace IxdaLor.ERP.Wpf.ViewModel.TouchSalesInvoice
{
    public class ChangeDiscountViewModel : NotifyPropertyChanged
    {
        public ChangeDiscountViewModel()
        {
            KeyBoardCommand = new RelayCommand<string>(KeyBoardHandel);
        }

        /// <summary>
        /// The text starts as "0" and the decimal field starts at its default of 0, so the two
        /// agree before the first key press.
        /// </summary>
        private string _newDiscount = "0";
        private decimal _decimalNewDiscount;

        public RelayCommand<string> KeyBoardCommand { get; }

        public string NewDiscount
        {
            get { return _newDiscount; }
            set
            {
                _newDiscount = value;
                OnPropertyChange(this, "NewDiscount");
            }
        }
        public decimal DecimalNewDiscount
        {
            get { return _decimalNewDiscount; }
            set
            {
                _decimalNewDiscount = value;
                OnPropertyChange(this, "DecimalNewDiscount");
            }
        }

        private async Task KeyBoardHandel(string input)
        {
            NewDiscount = NumericScreenHelper.AddNewInput(NewDiscount,input, true);

            // NewDiscount has already been reassigned on the line above, so the decimal is always
            // converted from the newest text.
            DecimalNewDiscount = NumericScreenHelper.ConvertToDecimal(NewDiscount);
            // All the work is synchronous, and awaiting a completed task only gives the method the
            // async Task shape that the command takes.
            await Task.CompletedTask;
        }
    }
}

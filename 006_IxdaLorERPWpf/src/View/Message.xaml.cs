/*
 * Message window in the style of a message box. Display sets the text, shows only the buttons
 * matching the MessageBoxButton value, focuses the first of them, and disables the currently
 * active windows. Display does not show the window; the caller must do that. A button click stores
 * the matching MessageBoxResult in Result and closes, and OnClosed then re-enables every disabled
 * window.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View
{
    public partial class Message : Window
    {
        /// <summary>
        /// Stays at its default, MessageBoxResult.None, when the window closes without a button
        /// click.
        /// </summary>
        public MessageBoxResult Result { get; private set; }
        public Message()
        {
            InitializeComponent();
        }

        public void Display(string message)
        {
            Display(message, MessageBoxButton.OK);
        }

        public void Display(string message, MessageBoxButton buttonType)
        {
            TxtMessage.Text = message;
            // All four buttons are collapsed first so that a second Display call keeps none from
            // an earlier one; a value outside the four cases leaves every button hidden.
            btnOk.Visibility = Visibility.Collapsed;
            btnYes.Visibility = Visibility.Collapsed;
            btnNo.Visibility = Visibility.Collapsed;
            btnCancel.Visibility = Visibility.Collapsed;
            switch (buttonType)
            {
                case MessageBoxButton.OK:
                    btnOk.Visibility = Visibility.Visible;
                    btnOk.Focus();
                    break;
                case MessageBoxButton.OKCancel:
                    btnOk.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    btnOk.Focus();
                    break;
                case MessageBoxButton.YesNo:
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    btnYes.Focus();
                    break;
                case MessageBoxButton.YesNoCancel:
                    btnYes.Visibility = Visibility.Visible;
                    btnNo.Visibility = Visibility.Visible;
                    btnCancel.Visibility = Visibility.Visible;
                    btnYes.Focus();
                    break;
            }
            // Only windows active at this moment are disabled, whereas OnClosed re-enables every
            // disabled window.
            foreach (Window w in System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsActive).ToList())
            {
                w.IsEnabled = false;
            }
        }

        protected override void OnClosed(EventArgs e)
        {
            foreach (Window w in System.Windows.Application.Current.Windows.OfType<Window>().Where(w => w.IsEnabled == false).ToList())
            {
                w.IsEnabled = true;
            }
            base.OnClosed(e);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // A sender that is not one of the four buttons leaves Result unchanged but still
            // closes the window.
            Button? btn = sender as Button;
            if (btn == btnOk)
                Result = MessageBoxResult.OK;
            else if (btn == btnYes)
                Result = MessageBoxResult.Yes;
            else if (btn == btnNo)
                Result = MessageBoxResult.No;
            else if (btn == btnCancel)
                Result = MessageBoxResult.Cancel;
            Close();
        }
    }
}

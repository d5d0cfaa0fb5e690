/*
 * Numeric keypad view model. BtnNumberCommand passes each key's text to AddNumber, which extends
 * or clears the InputNumber string and notifies the view after each key.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using JetBrains.Annotations;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.Commands;

namespace IxdaLor.ERP.Wpf.ViewModel;

public class KeypadViewModel : INotifyPropertyChanged
{
    /// <summary>
    /// Starts at "0", and digits are appended to it, so pressing 7 after a reset gives "07".
    /// </summary>
    private string number = "0";

    public KeypadViewModel()
    {
        BtnNumberCommand = new RelayCommand<string>(AddNumber);
    }

    public ICommand BtnNumberCommand { get; private set; }

    public string InputNumber
    {
        get => number;
        // Assigning appends to the current text instead of replacing it: with "12", setting "3"
        // gives "123".
        set
        {
            number += value;
            OnPropertyChanged("InputNumber");
        }
    }

    private void AddNumber(string input)
    {
        try
        {
            // "C" resets the input to "0".
            if (input == "C")
            {
                number = "0";
            }
            else
            {
                // A second decimal point is ignored, so "3.5" stays "3.5" after "." is pressed.
                if(input == "." && number.Contains("."))
                    return;
                number += input;
            }

            OnPropertyChanged("InputNumber");
        }
        catch (Exception)
        {
        }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    [NotifyPropertyChangedInvocator]
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}

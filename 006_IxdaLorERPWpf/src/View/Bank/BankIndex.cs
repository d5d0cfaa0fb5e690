/*
 * Hosts the bank form on a FormViewModel that loads when the control is loaded, and exposes the
 * name text box through GetControles.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.Extentions;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.Account;

namespace IxdaLor.ERP.Wpf.View.Bank;

public partial class BankIndex : UserControl, IWindow
{
    private ViewModel.Bank.FormViewModel _viewModel;

    public BankIndex()
    {
        InitializeComponent();
        _viewModel = new ViewModel.Bank.FormViewModel(this);
        DataContext = _viewModel;
        Loaded += (s, e) => _viewModel.LoadAsync();
        
    }
    /// <summary>
    /// Returns only TxtName, the single control this form lists for the IWindow contract.
    /// </summary>
    public List<Object> GetControles()
    {
        List<Object> ControlesList = new List<Object>();
        ControlesList.Add(TxtName);


        return ControlesList;
    }

}

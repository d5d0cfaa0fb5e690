/*
 * Origin number list, wired like the other list views. The IndexViewModel gets this IWindow, whose
 * GetControles returns the name box, and Loaded starts LoadAsync but calling GetAwaiter does not
 * wait for it.
 */
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.OrigenNumbers;
using System.Collections.Generic;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.OrigenNumbers;

/// <summary>
/// Interaction logic for OrigenNumberIndex.xaml
/// </summary>
public partial class OrigenNumberIndex : UserControl, IWindow
{
    private readonly IndexViewModel _viewModel;

    public OrigenNumberIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel(this);
        DataContext = _viewModel;
        Loaded += (s, e) => _viewModel.LoadAsync().GetAwaiter();
    }

    public List<object> GetControles()
    {
        return new List<object> { TxtName };
    }
}

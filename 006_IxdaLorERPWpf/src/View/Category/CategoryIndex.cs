/*
 * Hosts the category index on an IndexViewModel that loads when the control is loaded, and reports
 * its name text box as the only control in GetControles.
 */
using System.Windows;
using System.Windows.Controls;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Category;

namespace IxdaLor.ERP.Wpf.View.Category;

public partial class CategoryIndex : UserControl, IWindow
{
    private IndexViewModel _viewModel;

    public CategoryIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel(this);
        DataContext = _viewModel;
        Loaded += (s, e) => _viewModel.LoadAsync();

    }
    public List<Object> GetControles()
    {
        List<Object> ControlesList = new List<Object>();
        ControlesList.Add(TxtName);
        return ControlesList;
    }

}

/*
 * Account-tree screen. It hands itself to its IndexViewModel as an IWindow, starts loading the
 * tree once the control has loaded, and pushes every tree selection change into the view model.
 */
using IxdaLor.ERP.Wpf.ViewModel.AccountsTree;
using IxdaLor.ERP.Wpf.IxdaLorApp;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IxdaLor.ERP.Wpf.View.AccountsTree;

public partial class AccountsTreeIndex : UserControl, IxdaLorApp.IWindow
{
    #region //Data Member
    readonly IndexViewModel _viewModel;
    #endregion
    public AccountsTreeIndex()
    {
        InitializeComponent();
        _viewModel = new IndexViewModel(this);
        DataContext = _viewModel;
        Loaded += (s, e) =>
        {
            _viewModel.LoadAsync().GetAwaiter();
        };
    }
    /// <summary>
    /// Gives the view model access to the screen's input controls. The list holds only the TxtName
    /// text box.
    /// </summary>
    public List<Object> GetControles()
    {
        return
        [
            TxtName
        ];
    }
    private void AccountTree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
    {
        // Items in the tree are expected to be AccountsTreeNode. A null NewValue (no selection)
        // passes through the cast and clears the selection.
        _viewModel.SelectedAccountTree = (AccountsTreeNode)e.NewValue;
    }
}

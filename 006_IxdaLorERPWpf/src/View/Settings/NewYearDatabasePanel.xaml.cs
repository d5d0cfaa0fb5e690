using System.Windows.Controls;
using IxdaLor.ERP.Wpf.ViewModel.Settings.NewYearDatabase;

namespace IxdaLor.ERP.Wpf.View.Settings
{
    /// <summary>Settings tab: switches the program to the next year's database (NewYearDatabase view model).</summary>
    public partial class NewYearDatabasePanel : UserControl
    {
        public NewYearDatabasePanel()
        {
            InitializeComponent();
            DataContext = new IndexViewModel();
        }
    }
}

/*
 * Holds one category row for a grid, with the category's own id and name plus the id and name of
 * its parent and of the parent's parent. Each setter stores the value and then raises a change
 * notification carrying the property's name, so a bound grid cell refreshes.
 */
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Core.Models.Enum.ItemMovements;
using IxdaLor.ERP.Wpf.Helpers;
using System;

namespace IxdaLor.ERP.Wpf.ViewModel.ItemComponent.Category
{
    public class CategoryGridRow : NotifyPropertyChanged
    {

        private Guid _categoryId;
        /// <summary>
        /// The notification string must match this property's name exactly as it is spelled here,
        /// CategorId, or bindings on this property will not refresh.
        /// </summary>
        public Guid CategorId
        {
            get { return _categoryId; }
            set { _categoryId = value; OnPropertyChange(this, "CategorId"); }
        }
        private string _name;

        public string Name
        {
            get { return _name; }
            set { _name = value; OnPropertyChange(this, "Name"); }
        }
        private string _parntName;

        public string ParntName
        {
            get { return _parntName; }
            set { _parntName = value; OnPropertyChange(this, "ParntName"); }
        }
        private string _grindParntName;

        public string GrindParntName
        {
            get { return _grindParntName; }
            set { _grindParntName = value; OnPropertyChange(this, "GrindParntName"); }
        }
        private Guid _grindParntId;

        public Guid GrindParntId
        {
            get { return _grindParntId; }
            set { _grindParntId = value; OnPropertyChange(this, "GrindParntId"); }
        }
        private Guid _parntId;

        public Guid ParntId
        {
            get { return _parntId; }
            set { _parntId = value; OnPropertyChange(this, "ParntId"); }
        }
    }
}

/*
 * Holds one marketer's display data for the list grid, raising property changes so bound cells
 * update when a field changes. Classification and IsCompletedData are also shown as text through
 * StrClassification and StrIsCompletedData, computed on each read.
 */
using IxdaLor.ERP.Core.Models.Enums.Marketers;
using IxdaLor.ERP.Wpf.Helpers.HelperEnum;
using System;
using TalroNex.MVVM.ViewModel;
using IxdaLor.ERP.Wpf.Extentions.SharedExtensions;

namespace IxdaLor.ERP.Wpf.ViewModel.Marketers;

public class MarketerGridRow : NotifyPropertyChanged
{
    private string _name;
    private int _number;
    private MarketerClassification _classification;
    private string _marketingArea;
    private string _phoneNumber;
    private bool _isCompletedData;

    public Guid Id { get; set; }

    public string Name
    {
        get => _name;
        set
        {
            _name = value;
            OnPropertyChange(this);
        }
    }
    public int Number
    {
        get => _number;
        set
        {
            _number = value;
            OnPropertyChange(this);
        }
    }
    public MarketerClassification Classification
    {
        get => _classification;
        set
        {
            _classification = value;
            // The change is raised under StrClassification's name, so cells bound to the text
            // refresh when the enum value changes.
            OnPropertyChange(this, nameof(StrClassification));
        }
    }

    /// <summary>
    /// Computed from Classification's DisplayName on every read, so it has no field of its own.
    /// </summary>
    public string StrClassification => Classification.DisplayName();
    public string MarketingArea
    {
        get => _marketingArea;
        set
        {
            _marketingArea = value;
            OnPropertyChange(this);
        }
    }
    public string PhoneNumber
    {
        get => _phoneNumber;
        set
        {
            _phoneNumber = value;
            OnPropertyChange(this);
        }
    }
    public bool IsCompletedData
    {
        get => _isCompletedData;
        // Changes are raised for this flag and for StrIsCompletedData, which is derived from it.
        set
        {
            _isCompletedData = value;
            OnPropertyChange(this);
            OnPropertyChange(this, nameof(StrIsCompletedData));
        }
    }
    /// <summary>
    /// Text comes from Translate on the flag each time it is read.
    /// </summary>
    public string StrIsCompletedData => IsCompletedData.Translate();
}

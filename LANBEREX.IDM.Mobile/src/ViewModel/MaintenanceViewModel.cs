/*
 * Declares plain data holders for log entries and type/value pairs, a bindable medication item
 * that notifies listeners whenever a property is set, and an empty maintenance view model built on
 * BaseBDViewModel.
 */
namespace LANBEREX.IDM.Mobile.ViewModel
{
    using System;
    using LANBEREX.IDM.Mobile.Enums;
    using GalaSoft.MvvmLight;

    /// <summary>
    /// Plain auto-properties raise no change notifications, so bound views don't refresh after
    /// later edits.
    /// </summary>
    public class DataLogProperties
    {
        public LogDataType Type { get; set; }
        public string DisplayName { get; set; }
        public string Id { get; set; }
        public DateTimeOffset DateTime { get; set; }
        public string Value { get; set; }
        public string UOM { get; set; }
    }

    public class DataType
    {
        public string Type { get; set; }
        public string Value { get; set; }
    }

    public class MedicationList : ObservableObject
    {
        string _name;
        string _imageSource;

        public string Name
        {
            get { return _name; }
            set
            {
                _name = value;
                // The property name is a string literal, so renaming Name also means updating this
                // string, or bindings stop refreshing.
                RaisePropertyChanged("Name");
            }
        }
        public string ImageSource
        {
            get { return _imageSource; }
            set
            {
                _imageSource = value;
                RaisePropertyChanged("ImageSource");
            }
        }
    }

    public class MaintenanceViewModel : BaseBDViewModel
    {
        public MaintenanceViewModel()
        {
        }
    }

}

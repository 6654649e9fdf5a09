
namespace LANBEREX.IDM.Mobile.Model
{
    /// <summary>
    /// One settings row; the detail presence flag drives which cell template is used.
    /// </summary>
    public class Setting
    {
        string _detail;
        public string Header { get; set; }

        public string Name { get; set; }

        public string ImageSource { get; set; }

        public bool IsDetailsAvailable { get; set; } = false;

        public bool IsLastElement { get; set; } = false;

        public string Detail
        {
            get
            {
                return _detail;
            }

            set
            {
                // The IsDetailsAvailable bool determines which component to use (device_settings_cell_search / device_settings_cell).
                // Device settings cell groups have special requirements and some settings values
                // shouldn't be initialized with a value (e.g. SettingsSearchEngine).
                IsDetailsAvailable = IsDetailsAvailable || (value != null);
                _detail = value;
            }
        }
    }
}

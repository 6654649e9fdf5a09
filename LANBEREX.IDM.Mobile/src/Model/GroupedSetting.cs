/*
 * Groups Setting entries under a header, as an observable collection whose Collection property
 * returns the same underlying list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LANBEREX.IDM.Mobile.Model
{
    public class GroupedSetting : ObservableCollection<Setting>
    {
        public string Header
        {
            get;
            private set;
        }

        public IEnumerable<Setting> Collection
        {
            get { return this.Items; }
        }

        public GroupedSetting(string key, IEnumerable<Setting> items)
        {
            this.Header = key;
            
            // Null items give an empty group; adding to the inner list directly raises no change
            // notifications.
            if (items != null)
            {
                foreach (var item in items)
                {
                    this.Items.Add(item);
                }
            }
        }
    }
}

/*
 * Immutable data for one feature-flag change: key, new and old values and whether the flag was
 * deleted, all set once through the constructor since the setters are private.
 */
using System;

namespace LANBEREX.Common.Mobile.Core.Services.FeatureFlag
{
    public class FlagChangedEventArgument: EventArgs
    {
        #region Properties

        public string Key { get; private set; }

        public object NewValue { get; private set; }

        public object OldValue { get; private set; }

        public bool FlagWasDeleted { get; private set; }

        #endregion

        #region Constructors

        public FlagChangedEventArgument(string key, object newValue, object oldValue, bool flagWasDeleted)
        {
            Key = key;
            NewValue = newValue;
            OldValue = oldValue;
            FlagWasDeleted = flagWasDeleted;
        }

        #endregion
    }
}

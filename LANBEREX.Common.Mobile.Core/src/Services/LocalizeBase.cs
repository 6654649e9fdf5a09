using System;

namespace LANBEREX.Common.Mobile.Core.Services
{
    /// <summary>
    /// Base of the platform ILocalize implementations. Tells the pages when the current culture's
    /// date and time formats change, so that they show dates and times again.
    /// </summary>
    public abstract class LocalizeBase
    {
        public static event EventHandler CultureDateTimeFormatChanged;

        protected static void RaiseCultureDateTimeFormatChanged()
        {
            CultureDateTimeFormatChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}

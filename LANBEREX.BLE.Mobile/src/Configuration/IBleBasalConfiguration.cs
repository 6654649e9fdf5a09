/*
 * Limits for basal delivery: rate bounds as decimals, duration bounds as TimeSpans.
 */
using System;

namespace LANBEREX.BLE.Mobile.Configuration
{
    public interface IBleBasalConfiguration
    {
        decimal GetMaxBasalRate();
        decimal GetMinBasalRate();
        TimeSpan GetMinBasalDuration();
        TimeSpan GetMaxBasalDuration();
    }
}

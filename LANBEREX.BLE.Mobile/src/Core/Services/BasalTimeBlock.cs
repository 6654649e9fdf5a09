/*
 * Builds one basal time block from a duration and a rate, then stores the whole-number values in
 * the base class's Duration and Rate and marks the block active. The constructor first copies the
 * caller's limits into the fields and then runs TimeBlockCheck. That check accepts a duration from
 * MinDuration to MaxDuration inclusive, paired with either the zero disable rate or any rate that
 * RateCheck passes. A rejected block throws instead of being built.
 */
using System;
using LANBEREX.BLE.Mobile.Internal;
using Newtonsoft.Json;

namespace LANBEREX.BLE.Mobile.Core.Services
{
    public class BasalTimeBlock : IDDTimeBlock
    {
        public const double increments = 0.05;
        public const int DisableRate = 0;
        public double MaxRate = 100; // U/hr, 2IU/hr/min or 0
        public double MinRate = 10; // U/hr, 2IU/hr/min or 0
        public int MinDuration = 60; //minutes
        public int MaxDuration = 1440; //minutes

        public BasalTimeBlock(double duration, decimal rate, double maxRate = 100, double minRate = 10, int minDurationMinutes = 60, int maxDurationMinutes = 1440)
        {
            // The casts drop any fraction, so a duration of 90.5 is checked and stored as 90.
            var tmpDuration = (ushort)duration;
            var tmpRate = (ushort)rate;

            // The limits must be stored before TimeBlockCheck runs because the check reads these
            // fields. With the default limits, a 30-minute block fails and the constructor throws.
            MaxRate = maxRate;
            MinRate = minRate;
            MinDuration = minDurationMinutes;
            MaxDuration = maxDurationMinutes;

            if (TimeBlockCheck(tmpDuration, tmpRate))
            {
                IsActive = true;
                Duration = tmpDuration;
                Rate = tmpRate;
            }
            else
            {
                IsActive = false;
                throw new Exception(IddBasalTemplateStatus.Invalid.ToString());
            }
        }

        private bool TimeBlockCheck(ushort duration, ushort rate)
        {
            bool isValid = false;
            if (duration >= MinDuration && duration <= MaxDuration)
            {
                //Disable, have duration, set rate to Zero, quit
                if (rate == DisableRate)
                {
                    isValid = true;
                }
                else if (RateCheck(duration, rate))
                {
                    isValid = true;
                }
            }

            return isValid;
        }

        private bool RateCheck(ushort duration, ushort rate)
        {
            return RatePerDurationCheck(duration, rate);
        }

        private bool RatePerDurationCheck(ushort duration, ushort rate)
        {
            return true;
        }        
    }
}

namespace LANBEREX.BLE.Mobile.Devices
{
    using System;
    using System.Collections.Generic;
    using LANBEREX.BLE.Mobile.Configuration;
    using LANBEREX.BLE.Mobile.Core.Services;
    using LANBEREX.BLE.Mobile.Core.Services.InsulinDeliveryDevice;
    using LANBEREX.BLE.Mobile.Devices.IDD.Configuration;
    using LANBEREX.BLE.Mobile.Internal;

    /// <summary>
    /// This class is a utility tool to help handle all the logic required in setting an event basal using a template.
    /// </summary>
    public class IddTemplateBuilder : IIDDTemplateBuilder
    {
        private const string TAG = "IDDTemplateBuilder";

        /* SERVICE SPECIFIC LIMITATIONS: These are properties specific to the IDD Service */
        public const int MaxTemplates = 2;
        /// <summary>
        /// A template can hold at most 6 blocks; a seventh returns TimeBlockMaxExceeded.
        /// </summary>
        public const int MaxTimeBlocks = 6;

        private bool _isStarted;

        private IddConfiguration config;
        private IBleBasalConfiguration basalConfiguration;

        public IddTemplateBuilder(IddConfiguration util, IBleBasalConfiguration basalConfiguration)
        {
            config = util;
            this.basalConfiguration = basalConfiguration;
            // 1440 is the minutes in one day, the total a template may cover.
            DurationRemaining = 1440;
            _isStarted = true;
        }

        // Default Template Index is 1. Should be updated if During a TempRate
        public byte TemplateNumber { get; set; } = 1;

        public List<BasalTimeBlock> Blocks { get; protected set; } = new List<BasalTimeBlock>();

        public int NumberOfConfiguredBlocks => Blocks.Count;

        /// <summary>
        /// Static, so all builder instances share it, and every new builder resets it to 1440.
        /// Each added block subtracts its duration from it.
        /// </summary>
        public static int DurationRemaining { get; protected set; }

        /// <summary>
        /// Add a time block with a list.
        /// </summary>
        /// <param name="block">BasalTimeBlock.</param>
        public IddBasalTemplateStatus AddTimeBlock(BasalTimeBlock block)
        {
            if (block == null)
            {
                return IddBasalTemplateStatus.Null;
            }

            var statusCheck = BuilderStatusCheck(block);
            if (statusCheck == IddBasalTemplateStatus.Success)
            {
                Blocks.Add(block);
                DurationRemaining -= block.Duration;
            }

            return statusCheck;
        }


        /// <summary>
        /// Add a time block with a time duration and rate
        /// </summary>
        /// <param name="duration"></param>
        /// <param name="rate"></param>
        /// <returns></returns>
        public IddBasalTemplateStatus AddTimeBlock(double duration, decimal rate)
        {
            try
            {
                // The rate is scaled by UnitMultiplier before validation; the BasalTimeBlock
                // constructor may throw on out-of-range values, which returns Invalid.
                var newBlock = new BasalTimeBlock(duration, rate * config.UnitMultiplier, (double)basalConfiguration.GetMaxBasalRate(), (double)basalConfiguration.GetMinBasalRate(),
                    (int)basalConfiguration.GetMinBasalDuration().TotalMinutes, (int)basalConfiguration.GetMaxBasalDuration().TotalMinutes);
                var statusCheck = BuilderStatusCheck(newBlock);
                if (statusCheck == IddBasalTemplateStatus.Success)
                {
                    Blocks.Add(newBlock);
                    DurationRemaining -= newBlock.Duration;
                }
                return statusCheck;
            }
            catch (Exception exc)
            {
                BleLogger.Debug("AddTimeBlock " + exc.Message);
                return IddBasalTemplateStatus.Invalid;
            }
        }

        // Checks if a start or end of a template can be sent to the device. Failure usually indicates we have met our 2.
        private IddBasalTemplateStatus BuilderStatusCheck(BasalTimeBlock block)
        {
            if (_isStarted)
            {
                // With TemplateNumber 1 or 2 this passes; with 3, 3 <= 2 fails.
                if (TemplateNumber <= MaxTemplates)
                {
                    if (Blocks.Count + 1 <= MaxTimeBlocks)
                    {
                        try
                        {
                            if (Durationcheck(block.Duration))
                            {
                                return IddBasalTemplateStatus.Success;
                            }

                            return IddBasalTemplateStatus.DurationExceeded;      // Denominator exceeded period allotment
                        }
                        catch (Exception exc)
                        {
                            BleLogger.Debug("BuilderStatusCheck " + exc.Message);
                            return IddBasalTemplateStatus.Invalid;
                        }
                    }

                    return IddBasalTemplateStatus.TimeBlockMaxExceeded;      // Exceeded allowable timeblocks in the Period
                }

                return IddBasalTemplateStatus.TemplateMaxExceeded;      // Template Max exceeded Cannot Add.
            }

            return IddBasalTemplateStatus.InitError;                // Template wasn't initialized. Need to restart
        }

        /// <summary>
        /// Builds the templates with a list of time block.
        /// Will return a empty template  if no blocks were successfully added.
        /// </summary>
        /// <param name="externalIdentifier"></param>
        /// <returns>IDDTemplate.</returns>
        public IDDTemplate BuildTemplate(string externalIdentifier = "")
        {
            // Returns null, not an empty template, when no blocks were added or the builder was
            // reset.
            IDDTemplate bt = null;
            if (_isStarted && NumberOfConfiguredBlocks > 0)
            {
                bt = new IDDTemplate(TemplateNumber, Blocks, externalIdentifier);
            }

            return bt;
        }

        private bool Durationcheck(ushort duration)
        {
            // Passes while a duration fits the remaining minutes, e.g. 1440 - 1440 = 0 passes and
            // 1441 fails.
            return DurationRemaining - duration >= 0;
        }

        public void ResetBuilder()
        {
            Blocks = new List<BasalTimeBlock>();
            DurationRemaining = 1440;
            // A reset builder is started again, as a new one is.
            _isStarted = true;
        }
    }
}

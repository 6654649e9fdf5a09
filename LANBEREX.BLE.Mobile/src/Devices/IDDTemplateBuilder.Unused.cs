/*
 * Collects basal time blocks into templates that cover one day of 1440 minutes, and numbers up to
 * two templates per builder until it is reset. Each add runs a chain of checks (started, template
 * count, block count, remaining minutes) and subtracts an accepted block's duration from
 * DurationRemaining. BuildTemplate packs the collected blocks into a numbered template and starts
 * a fresh list and day. Static helpers return generated or fixed templates. DurationRemaining is
 * static, so all builders and GetSampleTemplate share one value.
 */
using LANBEREX.BLE.Mobile.Core.Services;
using LANBEREX.BLE.Mobile.Internal;
using System;
using System.Collections.Generic;

namespace LANBEREX.BLE.Mobile.Devices
{
    public class IDDTemplateBuilder : IIDDTemplateBuilder
    {
        private const string TAG = "IDDTemplateBuilder";
        public const int MaxTemplates = 2;
        public const int MaxTimeBlocks = 24;

        private byte _templateNumber = 0;
        private bool _isStarted;

        public int NumberOfConfiguredBlocks => Blocks.Count;

        /// <summary>
        /// Shared by every instance; constructing any builder sets it back to 1440 for all of them.
        /// </summary>
        public static int DurationRemaining { get; protected set; } = 0;
        public List<BasalTimeBlock> Blocks { get; protected set; } = new List<BasalTimeBlock>();

        public IDDTemplateBuilder()
        {
            DurationRemaining = 1440; // 24Hr Template
            _isStarted = true;
        }

        public IddBasalTemplateStatus AddTimeBlock(BasalTimeBlock block)
        {
            IddBasalTemplateStatus status;
            if (block != null)
            {
                // A rejected block leaves Blocks and DurationRemaining unchanged, and the caller
                // gets the reason from the status.
                status = BuilderStatusCheck(block);

                if (status == IddBasalTemplateStatus.Success)
                {
                    Blocks.Add(block);
                    DurationRemaining -= block.Duration;
                }
            }
            else
            {
                status = IddBasalTemplateStatus.Null;
            }
            return status;
        }

        /// <summary>
        /// Any exception from building the block or checking it is logged and reported as Invalid
        /// rather than thrown.
        /// </summary>
        public IddBasalTemplateStatus AddTimeBlock(double duration, decimal rate)
        {
            IddBasalTemplateStatus status;

            try
            {
                var block = new BasalTimeBlock(duration, rate);
                status = BuilderStatusCheck(block);
                if (status == IddBasalTemplateStatus.Success)
                {
                    Blocks.Add(block);
                    DurationRemaining -= block.Duration;
                }
            }
            catch (Exception e)
            {
                BleLogger.Debug($"AddTimeBlock {e.Message}");
                status = IddBasalTemplateStatus.Invalid;
            }

            return status;
        }

        /// <summary>
        /// Checks run in a fixed order and the first failure wins. For example, after two templates
        /// are built every add returns TemplateMaxExceeded, even when the block would fit, until
        /// ResetBuilder.
        /// </summary>
        private IddBasalTemplateStatus BuilderStatusCheck(BasalTimeBlock block)
        {
            IddBasalTemplateStatus status;
            if (!_isStarted)
                status = IddBasalTemplateStatus.InitError;
            else if (_templateNumber + 1 > MaxTemplates)
                status = IddBasalTemplateStatus.TemplateMaxExceeded;
            else if (Blocks.Count + 1 > MaxTimeBlocks)
                status = IddBasalTemplateStatus.TimeBlockMaxExceeded;
            else
            {
                try
                {
                    // Only compares the duration with DurationRemaining; AddTimeBlock subtracts an
                    // accepted block from it.
                    if (Durationcheck(block.Duration))
                        status = IddBasalTemplateStatus.Success;
                    else
                        status = IddBasalTemplateStatus.DurationExceeded;
                }
                catch (Exception e)
                {
                    BleLogger.Debug($"BuilderStatusCheck {e.Message}");
                    status = IddBasalTemplateStatus.Invalid;
                }     
            }         
            return status;
        }

        public IDDTemplate BuildTemplate(string externalIdentifier = "")
        {
            IDDTemplate template = null;
            // With no blocks collected this returns null and the template number is not used up.
            if (_isStarted && NumberOfConfiguredBlocks > 0)
            {
                // Numbering starts at 1, so the first two builds give templates 1 and 2, and the
                // check chain then blocks further adds.
                _templateNumber++;
                // Gets the builder's Blocks list as it stands; the builder then starts a new list
                // and a new day for the next template.
                template = new IDDTemplate(_templateNumber, Blocks, externalIdentifier);
                Blocks = new List<BasalTimeBlock>();
                DurationRemaining = 1440;
            }
            return template;
        }

        /// <summary>
        /// Block b lasts (b+1)*60 minutes at rate b+1, and generation stops once the day is used
        /// up. Starting from 1440, the running totals are 60, 180, 360, 600, 900 and 1260; block 7
        /// would reach 1680, so it is cut from 420 to 180 minutes and the seven blocks total 1440.
        /// A builder that has already consumed minutes shortens the result.
        /// </summary>
        public static IDDTemplate GetSampleTemplate(byte numTimeBlocks)
        {
            IDDTemplate template = new IDDTemplate(1);
            var rateDurationExceed = false;
            var durationRemaining = DurationRemaining;
            // Requests above MaxTimeBlocks are capped at 24; zero gives a template with no blocks.
            for (int b = 0; b < (numTimeBlocks <= MaxTimeBlocks ? numTimeBlocks : MaxTimeBlocks); b++)
            {
                int duration = (b + 1) * 60;
                durationRemaining -= duration;
                if (durationRemaining < 0)
                {
                    // we've gone negative, so this is the time block to match
                    rateDurationExceed = true;
                    // durationRemaining is negative here, so adding it trims the block to exactly
                    // the minutes that were left.
                    duration += durationRemaining;
                }

                ushort dur = (ushort)duration;

                ushort rate = (ushort)(b + 1);

                var block = new BasalTimeBlock(dur, rate);
                template.Blocks.Add(block);
                if (rateDurationExceed)
                    break;
            }

            // The three fixed single-block templates below differ in rate and FirstTimeBlockIndex
            // (1, 0 or left unset).
            template.FirstTimeBlockIndex = 1;
            return template;
        }

        public static IDDTemplate GetTemplateFirstRate()
        {
            return new IDDTemplate(1)
            {
                Blocks = new List<BasalTimeBlock>()
                {
                    new BasalTimeBlock(1440, 4.15m)
                },
                FirstTimeBlockIndex = 1
            };
        }

        public static IDDTemplate GetTemplateFirstRatePlausibilityCheckFailed()
        {
            return new IDDTemplate(1)
            {
                Blocks = new List<BasalTimeBlock>()
                {
                    new BasalTimeBlock(1440, 12.55m)
                },
                FirstTimeBlockIndex=0,
            };
        }

        public static IDDTemplate GetTemplateFirstRateParameterOutOfRange()
        {
            return new IDDTemplate(1)
            {
                Blocks = new List<BasalTimeBlock>()
                {
                    new BasalTimeBlock(1440, 5.0m)
                }
            };
        }

        /// <summary>
        /// The two blocks total 1184 + 256 = 1440 minutes.
        /// </summary>
        public static IDDTemplate GetTemplateSecondRate()
        {
            return new IDDTemplate(1)
            {
                Blocks = new List<BasalTimeBlock>()
                {
                    new BasalTimeBlock(1184, 2m),
                    new BasalTimeBlock(256, 2.15m)
                }
            };
        }

        /// <summary>
        /// The blocks total 672 + 256 + 512 = 1440 minutes.
        /// </summary>
        public static IDDTemplate GetTemplateThirdRate()
        {
            return new IDDTemplate(1)
            {
                Blocks = new List<BasalTimeBlock>()
                {
                    new BasalTimeBlock(672, 1m),
                    new BasalTimeBlock(256, 2m),
                    new BasalTimeBlock(512, 1.15m),

                }
            };
        }

        /// <summary>
        /// The blocks total 416 + 256 + 512 + 256 = 1440 minutes.
        /// </summary>
        public static IDDTemplate GetTemplateFourthRate()
        {
            return new IDDTemplate(1)
            {
                Blocks = new List<BasalTimeBlock>()
                {
                    new BasalTimeBlock(416, 1m),
                    new BasalTimeBlock(256, 1m),
                    new BasalTimeBlock(512, 1m),
                    new BasalTimeBlock(256, 1.15m),
                }
            };
        }

        /// <summary>
        /// A block that exactly fills the day is accepted: with 1440 left, 1440 gives 0 and passes,
        /// while 1500 gives -60 and fails.
        /// </summary>
        private bool Durationcheck(ushort duration)
        {
            var remainingDuration = DurationRemaining - duration;
            return (remainingDuration >= 0);
        }

        public void ResetBuilder()
        {
            // Also clears the template count, so two more templates can be built.
            Blocks = new List<BasalTimeBlock>();
            DurationRemaining = 1440;
            _templateNumber = 0;
            // A reset builder is started again, as a new one is.
            _isStarted = true;
        }
    }
}

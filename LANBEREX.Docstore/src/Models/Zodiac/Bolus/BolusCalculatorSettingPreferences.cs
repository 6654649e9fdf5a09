/*
 * Stored per-user bolus calculator preferences: active and setup-completed flags, the settings
 * data, and a list of setup phase statuses. The user constructor sets SubjectId and an Id made of
 * the prefix, the user id and a fresh GUID. The parameterless constructor leaves both unset.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Models.Zodiac.Bolus
{
    public class BolusCalculatorSettingPreferences : DocBaseModel
    {
        public const string IdPrefix = "bcsp";

        public BolusCalculatorSettingPreferences() : base()
        {
        }

        public BolusCalculatorSettingPreferences(IdmUser user) : base()
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            SubjectId = user.Id;
            Id = CreateId(user);
        }

        /// <summary>
        /// Unlike the constructor, this does not check for null; a null user throws
        /// NullReferenceException when user.Id is read.
        /// </summary>
        public static string CreateId(IdmUser user)
        {
            return $"{IdPrefix}{IdSeparator}{IdSeparator}{user.Id}{IdSeparator}{Guid.NewGuid().ToString()}";
        }

        public bool IsActive { get; set; }
        public bool IsSetupCompleted { get; set; }
        public BolusCalculatorSettingData SettingData { get; set; }
        public List<BolusCalculatorSetupPhases> SetupPhases { get; set; }
    }

    /// <summary>
    /// Plain holder whose five fields BolusCalculatorSettingChangeActivity.ActivityForSettingsData
    /// copies by reference.
    /// </summary>
    public class BolusCalculatorSettingData
    {
        public List<TargetBG> TargetBgData { get; set; }
        public MinimumBG MinimumBgData { get; set; }
        public List<InsulinToCarbRatio> InsulinToCarbRatioData { get; set; }
        public List<CorrectionFactor> CorrectionFactorData { get; set; }
        public DurationOfInsulinAction DurationOfInsulinActionData { get; set; }

        public BolusCalculatorSettingData()
        {
        }
    }

    public class BolusCalculatorSetupPhases
    {
        public int Index { get; set; }

        public BolusCalculatorSetupStatus Status { get; set; }
        
        public BolusCalculatorSetupPhases() {}
    }
}

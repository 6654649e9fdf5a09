/*
 * Represents a user's blood glucose goal, either fasting or general, with target values set in
 * mg/dL. IDs combine a fst or gen tag, the user and the start date, so a user gets one goal ID per
 * kind per day. TargetMin and TargetMax each read the other bound and then rewrite both through
 * SetTarget, so setting one keeps the other.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    public class GlucoseGoal : IdmGoal
    {

        public static readonly List<CodeableConcept> SupportedCodes = new List<CodeableConcept>
        {
            FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Fasting,
            FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.NotSet
        };

        public const string IdPrefix = "gol..glu"; // glu=glucose, gol=goal

        /// <summary>
        /// A NotSet code gives gol..glu..gen, then separator, user ID, separator, and the start
        /// date as yyyy-MM-dd in invariant culture. The date is taken from the offset's own local
        /// time. Any other unsupported code throws NotImplementedException from IsFastingCode.
        /// </summary>
        public static string CreateId(IdmUser user, CodeableConcept code, DateTimeOffset startDate)
        {
            var codeStr = IsFastingCode(code) ? "fst" : "gen";
            return $"gol..glu..{codeStr}{IdSeparator}{user.Id}" + IdSeparator +
                   startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        public static bool IsGlucoseGoalId(string id)
        {
            return id?.StartsWith("gol..glu..", StringComparison.OrdinalIgnoreCase) == true;
        }

        public GlucoseGoal()
        {
        }
        
        /// <summary>
        /// CreateId runs as an argument to the chained constructor, so an unsupported code fails
        /// there before IsSupportedCode is reached.
        /// </summary>
        public GlucoseGoal(IdmUser user, CodeableConcept code, DateTimeOffset startDate)
            : this(user, code, startDate, CreateId(user, code, startDate))
        {
        }
              

        public GlucoseGoal(IdmUser user, CodeableConcept code, DateTimeOffset startDate, object id)
            : base(user, code, startDate, id)
        {
            // Rejects codes outside SupportedCodes, matched by code and system; this check matters
            // when the caller supplies the id.
            if (!IsSupportedCode(code))
            {
                throw new NotImplementedException("Unsupported GlucoseGoal code!! (" + code + ")");
            }
        }

        public static bool IsSupportedCode(CodeableConcept code)
        {
            foreach (var cc in SupportedCodes)
            {
                if (cc.EqualByCodeAndSystem(code))
                {
                    return true;
                }
            }
            return false;
        }

        [JsonIgnore]
        public UnitOfMeasure Units
        {
            get => FhirHelperObservation.Quantity.Glucose.UnitCodes.MilligramsPerDeciliter;
        }

        [JsonIgnore]
        public bool IsFasting
        {
            get => IsFastingCode(Category);
        }

        /// <summary>
        /// Fasting gives true, NotSet gives false, and every other code throws, so callers must
        /// pass one of the two supported codes.
        /// </summary>
        public static bool IsFastingCode(CodeableConcept code)
        {
            if (code.EqualByCodeAndSystem(FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.Fasting))
            {
                return true;
            }
            if (code.EqualByCodeAndSystem(FhirHelperObservation.Codes.GlucoseMassPerVolume.InBlood.NotSet))
            {
                return false;
            }
            throw new NotImplementedException("Unsupported Category code.");
        }



        [JsonIgnore]
        public decimal? TargetMin
        {
            get => GetTargetMin()?.Value;
            set
            {
                // The new minimum is built in mg/dL and written together with the current maximum.
                var min = Units.GetQuantity(value);
                var max = GetTargetMax();
                SetTarget(min, max);
            }
        }

        [JsonIgnore]
        public decimal? TargetMax
        {
            get => GetTargetMax()?.Value;
            set
            {
                var min = GetTargetMin();
                var max = Units.GetQuantity(value);
                SetTarget(min, max);
            }
        }
    }
}

/*
 * Models a daily step-count goal for one user as an IdmGoal coded for steps. The id is derived
 * from the user and the calendar day of the start date. Target reads and writes the goal's minimum
 * as a whole step count, and Units always reports the step count unit.
 */
using System;
using System.Globalization;
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models
{
    public class StepGoal : IdmGoal
    {
        public const string IdPrefix = "gol..stp";

        public static string CreateId(IdmUser user, DateTimeOffset startDate)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }
            // Only startDate.Date is used, so any two moments on the same calendar day, in the
            // offset they carry, give the same id for a user; the invariant culture keeps the
            // digits unaffected by the machine's locale.
            return IdPrefix + ".." + user.Id + IdSeparator + startDate.Date.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The checked prefix is IdPrefix followed by "..", the same text CreateId starts with.
        /// </summary>
        public static bool IsStepGoalId(string id) => (id != null) && id.StartsWith("gol..stp..",StringComparison.OrdinalIgnoreCase);

        public StepGoal() { }

        public StepGoal(IdmUser user, DateTimeOffset startDate)
            :this(user, startDate, StepGoal.CreateId(user, startDate))
        { }

        public StepGoal(IdmUser user, DateTimeOffset startDate, object id) 
            : base(user, FhirHelperObservation.Codes.Steps, startDate, id)
        {
        }

        [JsonIgnore]
        public int Target
        {
            // decimal.ToInt32 drops any fractional part of the stored minimum, so 1234.9 is read
            // as 1234.
            get => decimal.ToInt32(GetTargetMin().Value.Value);
            set
            {
                SetTarget(FhirHelperObservation.Quantity.Steps.CountQuantity(value), null);
            }
        }

        [JsonIgnore]
        public UnitOfMeasure Units
        {
            get
            {
                return FhirHelperObservation.Quantity.Steps.UnitCodes.Count;
            }
        }
    }
}

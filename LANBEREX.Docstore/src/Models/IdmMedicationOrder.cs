/*
 * Wraps a FHIR MedicationRequest as a stored document for one user and flattens its first dosage
 * instruction into a DoseInstructionEntry of plain values. The medication is held as a reference
 * whose id GetMedication resolves against an IDocumentStore. Dates read from the request are
 * converted using the machine's current local UTC offset, so one stored value can come back with a
 * different offset on another host or after a daylight-saving change.
 */
using Hl7.Fhir.Model;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Plain snapshot of one dosage instruction with camel-case JSON names; each field is null when
    /// its source element is absent.
    /// </summary>
    [Newtonsoft.Json.JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class DoseInstructionEntry {
        public decimal? DoseAmount { get; set; }
        public string DoseUnit { get; set; }
        public DateTimeOffset? PeriodStart { get; set; }
        public DateTimeOffset? PeriodEnd { get; set; }
        public TimeSpan? Period { get; set; }
        public int? Frequency { get; set; }
        public TimeSpan? PeriodMax { get; set; }
        public List<DateTimeOffset> Dates { get; set; }
    }
   
    [Newtonsoft.Json.JsonObject(NamingStrategyType = typeof(Newtonsoft.Json.Serialization.CamelCaseNamingStrategy))]
    public class IdmMedicationOrder : FhirDocument<MedicationRequest>
    {
        public IdmMedicationOrder()
            : base()
        { }


        public IdmMedicationOrder(IdmUser user, MedicationRequest order)
            : base(order)
        {
            SubjectId = user.Id;
        }

        /// <summary>
        /// Returns null with no dosage instruction. Only the first instruction and its first
        /// dose-and-rate entry are read, and a dose that is not a Quantity gives null amount and
        /// unit.
        /// </summary>
        public DoseInstructionEntry GetFirstDoseInstruction()
        {
            var di = this.FhirResource?.DosageInstruction?.FirstOrDefault();
            if(di == null) return null;
            var dAndR = di.DoseAndRate.FirstOrDefault();
            var doseQ = dAndR?.Dose as Quantity;
            var repeat = di.Timing?.Repeat;
            var e = new DoseInstructionEntry {
                DoseAmount = doseQ?.Value, DoseUnit = doseQ?.Unit, Frequency = repeat?.Frequency,
            };
            // Period and PeriodMax share the repeat's single PeriodUnit.
            e.Period = GetPeriodAsTimeSpan(repeat, repeat?.Period);
            e.PeriodMax = GetPeriodAsTimeSpan(repeat, repeat?.PeriodMax);

            if (repeat?.Bounds != null)
            {
                // Only a Period bound is read; any other bound type leaves start and end null.
                var period = repeat.Bounds as Period;
                if(period != null)
                {
                    e.PeriodStart = period.StartElement?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
                    e.PeriodEnd = period.EndElement?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
                }
            }
            var events = di.Timing?.EventElement;
            // Dates stays null without an event list, but is an empty list when the list exists
            // and holds only nulls.
            if (events != null)
            {
                e.Dates = new List<DateTimeOffset>();
                foreach (var evt in events)
                {
                    if(evt != null)
                        e.Dates.Add(evt.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow)));
                }
            }

            return e;
        }

        

        //This is essentially the date that the set of instructions were given
        [Newtonsoft.Json.JsonIgnore()]
        public DateTimeOffset? DateWritten
        {
            get
            {
                // Reading applies the current local offset, while writing keeps the given value's
                // own offset.
                return this.FhirResource?.AuthoredOnElement?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
            }
            set
            {
                if (value == null)
                    this.FhirResource.AuthoredOnElement = null;
                else
                    this.FhirResource.AuthoredOnElement = new FhirDateTime((DateTimeOffset)value);
            }
        }


        [Newtonsoft.Json.JsonIgnore()]
        public string MedicationId
        {
            get
            {
                // Null when the medication is not a reference; otherwise GetCouchbaseId yields the
                // key GetMedication looks up.
                return (this.FhirResource.Medication as ResourceReference)?.GetCouchbaseId();                
            }
        }


        /// <summary>
        /// With throwIfNotFound, a missing id, a missing document or a document without a resource
        /// throws, with both ids in Data; otherwise each of these cases returns null.
        /// </summary>
        public Medication GetMedication(IDocumentStore repo, bool throwIfNotFound = true)
        {
            var medId = this.MedicationId;
            var med = medId != null ? repo.Get<FhirDocument<Medication>>(medId) : null;

            if (throwIfNotFound)
            {
                if (med?.FhirResource == null)
                    throw new Exception("Invalid MedicationOrder (Medication not found)")
                    {
                        Data =
                        {
                            { "MedicationOrder", this.FhirResource.Id },
                            { "Medication", medId }
                        }
                    };
            }
            return med?.FhirResource;
        }


        /// <summary>
        /// Returns null unless PeriodUnit and the given period value are both set; year and month
        /// units throw, as their length varies.
        /// </summary>
        private static TimeSpan? GetPeriodAsTimeSpan(Timing.RepeatComponent repeat, decimal? periodValue)
        {
            if(repeat!=null)
            {
                if(repeat.PeriodUnit!=null)
                {
                    // This checks the value being converted, so a missing Period or PeriodMax gives null.
                    if(periodValue != null)
                    {
                        switch(repeat.PeriodUnit)
                        {
                            // Example: Period 8 with unit H gives eight hours; for Wk the days are
                            // multiplied by 7, so 2 gives 14 days. Values pass through double on
                            // conversion.
                            case Timing.UnitsOfTime.S: return TimeSpan.FromSeconds(decimal.ToDouble(periodValue.Value));
                            case Timing.UnitsOfTime.Min: return TimeSpan.FromMinutes(decimal.ToDouble(periodValue.Value));
                            case Timing.UnitsOfTime.H: return TimeSpan.FromHours(decimal.ToDouble(periodValue.Value));
                            case Timing.UnitsOfTime.D: return TimeSpan.FromDays(decimal.ToDouble(periodValue.Value));
                            case Timing.UnitsOfTime.Wk: return TimeSpan.FromDays(decimal.ToDouble(periodValue.Value) * 7);
                            case Timing.UnitsOfTime.A:
                            case Timing.UnitsOfTime.Mo:
                            default: throw new Exception("Unsupported period units (" + repeat.PeriodUnit.ToString());
                        }
                    }
                }
            }
            return null;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Hl7.Fhir.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// Docstore implementation of a BCG Insulin Dose Event document function model
    /// </summary>
	[JsonObject(NamingStrategyType = typeof(CamelCaseNamingStrategy))]
    public class DoseEvent : FhirEvent<MedicationStatement>, IDoseEvent
	{
        /// <summary>
        /// Serialized as its own "medicationType" property, not stored inside the FHIR resource.
        /// </summary>
        public enum DoseMedicationType
        {
            Insulin,
            Metformin,
            Placebo,
            Other,
        }

        [JsonProperty("medicationType")]
        public DoseMedicationType MedicationType { get; set; }

        // These consts must be kept in sync with iOS implementation

        /// <summary>
        /// Extension prefix for BCG Insulin Dose Event resources
        /// </summary>
        public const string UriBase = "http://www.bd.com/fhir/DoseEvent";

        public const string UriTempCelsiusLow = "http://www.bd.com/fhir/DoseEvent#TempCelsiusLow";

        public const string UriTempCelsiusHigh = "http://www.bd.com/fhir/DoseEvent#TempCelsiusHigh";

        /// <summary>
        ///     The date/time the user was asked, or scheduled, to perform a given measurement or event.
        ///     For example, he or she may have been asked to take an insulin dose at 8am today.
        ///     This is an iOS and Android concept only - do not use for server-side logic
        /// </summary>
        public const string UriScheduledTimestamp = "http://www.bd.com/fhir/DoseEvent#ScheduledTimestamp";

        public const string UriIsWithinScheduledTimeRange = "http://www.bd.com/fhir/DoseEvent#IsWithinScheduledTimeRange";

        /// <summary>
        /// Id prefix for BCG Insulin Dose Event resources
        /// </summary>
        public const string IdPrefix = "dos";

        /// <summary>
        /// Creates a new Id for a given user and uuid/timestamp
        /// </summary>
        /// <param name="user"></param>
        /// <param name="uuid">can be string or an object with a ToString method, like DateTime</param>
        /// <returns></returns>
        public static string CreateId(IdmUser user, object uuid)
        {
            // A null uuid, or one whose ToString() is empty, is rejected here so every id carries
            // a distinguishing suffix after the user id.
            if (string.IsNullOrEmpty(uuid?.ToString()))
            {
                throw new ArgumentException("Must provide uuid or timestamp",nameof(uuid));
            }
            // Id layout is "dos.." + user id + IdSeparator + uuid. IsDoseEventId only checks the
            // "dos.." part, so this prefix must stay in step with it.
            return IdPrefix + ".." + user.Id + IdSeparator + uuid;
        }

        [JsonIgnore]
        public const int MaximumInsulinDoseValue = 500;

        [JsonIgnore]
        public const int MinimumInsulinDoseValue = 0;

        /// <summary>
        /// Returns true if the given id looks as if it could possibly be for a BCG Insulin Dose Event
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public static bool IsDoseEventId(string id)
        {
            // Matching ignores case, so "DOS..x" counts as a dose event id too. A null id gives
            // false rather than throwing.
            return id != null && id.StartsWith(IdPrefix + ".." , StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// create an empty BCG Insulin Dose Event
        /// </summary>
        public DoseEvent()
        {
        }

        /// <summary>
        /// create a new BCG Insulin Dose Event
        /// </summary>
        /// <param name="user"></param>
        /// <param name="uuid">can be string or an object with a ToString method, like DateTime</param>
        public DoseEvent(IdmUser user, object uuid)
            : this(user, InitMedStatement(user,CreateId(user,uuid)))
        {
        }

        /// <summary>
        /// Creates a new BCG Insulin Dose Event based on the given existing Fhir MedicationStatement resource
        /// </summary>
        /// <param name="user"></param>
        /// <param name="medicationStatement"></param>
        protected DoseEvent(IdmUser user, MedicationStatement medicationStatement)
            : base(user, medicationStatement)
        {

        }

        /// <summary>
        /// Used to initialize a new <see cref="MedicationStatement"/> for the constructor
        /// </summary>
        /// <param name="user"></param>
        /// <param name="medStatementId"></param>
        /// <returns></returns>
        private static MedicationStatement InitMedStatement(IdmUser user, string medStatementId)
        {
            var medStatement = new MedicationStatement();
            // The id is set before Subject so that the resource reaches the base constructor
            // already fully identified.
            medStatement.Id = medStatementId; 
            medStatement.LanguageElement = FhirHelper.Language.Codes.EnglishUSA;
            medStatement.Status = MedicationStatement.MedicationStatusCodes.Active; 
            medStatement.Subject = user.GetFhirResourceReference(user.GetFormalHumanNameDisplayText());
            // The patient is recorded both as subject and as information source, sharing one
            // reference instance.
            medStatement.InformationSource = medStatement.Subject;
            return medStatement;
        }

        /// <summary>
        /// <para>
        /// Datetime often represents the time at which a difference in value was detected.
        /// </para>
        /// <para>
        /// The value in MedicationStatement.DateAsserted is equivilent to time of reading, so this TimeStamp 
        /// property is an alias for the MedicationStatement.DateAsserted, unless that is null - in which case
        /// TimeStamp is the MedicationStatement.Effective element (which is a DateTime represented by a Period object
        /// in MedicationStatement)
        /// </para>
        /// <para>We set DateAsserted so that both the PatientGoal Date, and its supporting-info reference list
        /// (DoseEvent object) can support a primary sort on TimeStamp, which is what a bloodglucose entry is.
        /// </para>
        /// <para>
        /// Important note -  because we are using Date for Sorting, we also store this value to the .Effective.Start instead
        /// of Medicationstatement.EffectiveTime - because that then allows us to use EffectiveTime as the real,
        /// future dose time that it is defined as in FHIR. This means that DoseEvents that fall into the future
        /// (because of a prescheduled dose) can be correctly identified as such.
        /// </para>
        /// </summary>
        [JsonProperty("timestamppath")]
        public override string TimeStampPath
	    {
	        get
	        {
	            // Always reports the dateAsserted path, whatever was assigned. The setter only
	            // forwards to the base, and reads never see it.
	            return "fhirobject.dateAsserted";
	        }
	        set { base.TimeStampPath = value; }
	    }

        [JsonIgnore]
        public override DateTimeOffset? TimeStamp
	    {
	        get
	        {
	            // When DateAsserted equals DateTimeOffset.MinValue, it is converted without the
	            // local offset, so that it does not shift outside the representable range. Every
	            // other value is converted at the machine's current UTC offset.
	            if(FhirResource?.DateAssertedElement == new FhirDateTime(DateTimeOffset.MinValue))
	            {
	                return FhirResource?.DateAssertedElement?.ToDateTimeOffset(TimeSpan.Zero);
	            }

	            return FhirResource?.DateAssertedElement?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
			}
	        set
	        {
	            if (value != null)
	            {
	                // Milliseconds are dropped before storing, so a value read back can differ
	                // from the value assigned by up to one second's fraction.
	                DateTimeOffset utcStart = value.Value.TrimMilliseconds();
	                var fhirtime = new FhirDateTime(utcStart);
	                FhirResource.DateAssertedElement = fhirtime;

	                DateTimeOffset? existingEnd = null;
	                // The existing Period end is read with the same MinValue rule as the getter,
	                // so both values are compared on the same offset.
	                if ((FhirResource.Effective as Period)?.EndElement == new FhirDateTime(DateTimeOffset.MinValue))
	                {
	                    existingEnd = (FhirResource.Effective as Period)?.EndElement?.ToDateTimeOffset(TimeSpan.Zero);
	                }
	                else
	                {
	                    existingEnd = (FhirResource.Effective as Period)?.EndElement?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow));
	                }

	                // The period never ends before it starts. A missing or earlier end is pulled
	                // up to the start, giving a zero-length period.
	                if (existingEnd == null || existingEnd < utcStart)
	                {
	                    existingEnd = utcStart; // Start == the End
	                }
                    // The untrimmed value is passed as the start here, while the end may be the
                    // trimmed start.
                    FhirResource.Effective = value.TimeStampToPeriod(existingEnd);
	            }
	            else
	            {
	                // Clearing the timestamp also drops the whole Effective period, including any
	                // end set through TimeStampEnd.
	                FhirResource.DateAssertedElement = null;
	                FhirResource.Effective = null;
	            }
	        }
	    }

        [JsonIgnore]
        public DateTimeOffset? TimeStampEnd
        {
            // Unlike TimeStamp, the end is converted with no MinValue or local-offset handling.
            // FhirResource is not null-checked, so a resource-less event throws here.
            get { return ((FhirResource.Effective as Period)?.EndElement?.ToDateTimeOffset(TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow))); }
            set
            {
                DateTimeOffset? utcEnd = null;
                if (value != null)
                {
                    utcEnd = value.Value.TrimMilliseconds();
                }
                // With no start yet, the start falls back to the end, so setting only an end gives
                // a period that starts and ends at the same instant.
                DateTimeOffset? utcStart = TimeStamp ?? utcEnd; // if incoming start is null, and our DateAsserted is null, default to the End
                // This replaces the whole Effective element. DateAsserted is left untouched.
                FhirResource.Effective = utcStart.TimeStampToPeriod(utcEnd);
            }
        }

        [JsonIgnore]
        public decimal? TempCelsiusLow
		{
			get
			{
			    return FhirResource?.GetDecimalExtension(UriTempCelsiusLow);
			}
			set
			{
			    // The setter does not null-check FhirResource, unlike the getter.
			    FhirResource.SetDecimalExtension(UriTempCelsiusLow, value);
			}
		}

		[JsonIgnore]
		public decimal? TempCelsiusHigh
		{
			get
			{
			    return FhirResource?.GetDecimalExtension(UriTempCelsiusHigh);
			}
			set
			{
			    FhirResource.SetDecimalExtension(UriTempCelsiusHigh, value);
			}
		}

		[JsonIgnore]
		public ResourceReference Medication
		{
			get
			{
			    // This cast throws if Medication holds something other than a ResourceReference,
			    // such as a CodeableConcept.
			    return ((ResourceReference) FhirResource.Medication);
			}
			set
			{
			    if (value == null)
			    {
			        FhirResource.Medication = null;
			    }
			    else
			    {
			        FhirResource.Medication = value;
			    }
			}
		}

		[JsonIgnore]
		public string MedicationId
		{
			get
			{
			    // This returns null when there is no resource or no medication reference.
			    return (((ResourceReference) FhirResource?.Medication)?.GetCouchbaseId());
			}
		}

		/// <summary>
		/// Dosage Id stored in bgValue.Identifer[0]. Note that this is NOT the same as the resource Id.
		/// </summary>
		[JsonIgnore]
		public string DosageId
		{
			get
			{
				if (FhirResource?.Identifier != null && FhirResource.Identifier.Count > 0)
				{
					return FhirResource.Identifier[0].Value;
				}
				return null;
			}
			set
			{
				if (value != null)
				{
					// Setting a value replaces any existing identifiers with a single official
					// one, so only Identifier[0] is ever managed here.
					FhirResource.Identifier = new List<Identifier>();
					var entryId = new Identifier("https://bd.com/bcg/identifiers", value);
					entryId.Use = Identifier.IdentifierUse.Official;
					FhirResource.Identifier.Add(entryId);
				}
				else
				{
					if (FhirResource != null)
					{
						// Null removes all identifiers, including ones not created by this
						// property.
						FhirResource.Identifier?.Clear();
						FhirResource.Identifier = null;
					}
				}
			}
		}

		/// <summary>
		/// Link the new dose event to its source, if the source is a device
		/// <para>
		/// Note, the device itself may have been read and passed forward to a merged or parent Dose doc
		/// by a sub process like a data aggregator that is running on a server.In that case, there will
		/// be no "source reference".
		/// </para>
		/// </summary>
		/// <param name="dev"></param>
		protected override void SetSourceDevice(Device dev)
		{
			if (dev == null)
			{
				// A null device clears DerivedFrom in place. Clear is skipped when the list is
				// already null.
				FhirResource.DerivedFrom?.Clear();
			}
			else
			{
			    FhirResource.DerivedFrom = new List<ResourceReference>()
			    {
			        dev.GetResourceReference(dev.Id)
			    };
			}
		}

		[JsonIgnore]
		public override string SourceDeviceDocId
		{
			get
			{
				// Only the first reference whose id looks like a FhirEventDevice id is returned.
				// Other DerivedFrom entries are ignored.
				return FhirResource?.DerivedFrom?.Select(d => d.GetCouchbaseId()).FirstOrDefault(FhirEventDevice.IsFhirEventDeviceId);
			}
		}

		[JsonProperty("sourcedevicerefpath")]
		public override string SourceDeviceReferencePath
		{
			get
			{
				// This path names supportingInformation while SetSourceDevice writes DerivedFrom.
				// Any setter value is ignored by the getter.
				return "fhirobject.supportingInformation";
			}
			set { base.SourceDeviceReferencePath = value; }
		}

		/// <summary>
		/// Optional recommended dose action time - to be used in viewers when a schedule slips to visually 
		/// represent an estimated or projected action time. Uses Gregorian calendar. The specified time is 
		/// printed at the present offset of the system time zone, regardless of any other time zone specifications.
		/// </summary>
		[JsonIgnore]
		public DateTimeOffset? RecommendedTime
		{
			get { return FhirResource.GetRecommendedTime(); }
			set { FhirResource.SetRecommendedTime(value); }
		}

        /// <summary>
        /// Returns a Fhir Quantity object from the deeply nested Quantity-like objects in the FhirResource, or null if unavailable
        /// </summary>
        /// <returns></returns>
        protected Quantity GetQuantity()
	    {
	        // The guards stop at the Dosage list. An empty DoseAndRate list on the first dosage
	        // throws, and a non-Quantity dose causes the cast to throw.
	        if (FhirResource == null || FhirResource.Dosage == null || FhirResource.Dosage.Count == 0)
	        {
	            return null;
	        }
	        return (Quantity) FhirResource.Dosage[0].DoseAndRate[0].Dose;
	    }

        protected BDQuantity GetBDQuantity()
		{
		    var q = GetQuantity();
		    // A quantity with no numeric value is reported as no dosage at all.
		    if (q?.Value == null)
		    {
		        return null;
		    }
		    decimal amount = q.Value.Value;
		    var units = UnitOfMeasure.FromQuantity(q);
		    return new BDQuantity(amount, units);
        }

		[JsonIgnore]
		public string Unit
		{
			get { return GetQuantity()?.Unit; }
		}

		[JsonIgnore]
		public BDQuantity Dosage
		{
			get { return GetBDQuantity(); }
		}

        [JsonProperty("injectionSite")]
	    public InjectionSite InjectionSite { get; set; }

        [JsonIgnore]
	    public InjectionSite.InjectionSites Site
	    {
	        // A missing InjectionSite, or one with no site, reads as Unspecified.
	        get { return InjectionSite?.Site ?? InjectionSite.InjectionSites.Unspecified; }
	    }

	    /// <summary>
        /// Convenience method for setting a basic subcu injection  dosage and timeframe in the doseevent
        /// </summary>
        /// <param name="valueId">Unique Id for this dose. This id will be stored in the FhirResource.Identifier property, and may be used by sub processes for bookkeeping and tracking</param>
        /// <param name="amountTaken"></param>
        /// <param name="timestampStart">Optional</param>
        /// <param name="timestampEnd">Optional</param>
        /// <param name="med">Optional</param>
        /// <param name="units"></param>
        /// <param name="site"></param>
        public void SetSubcuInjection(string valueId, double amountTaken,
		     DateTimeOffset? timestampStart, DateTimeOffset? timestampEnd, IdmMedication med,
		     UnitOfMeasure units,
             InjectionSite site)
	    {
	        SetSubcuInjection(valueId, amountTaken, timestampStart, timestampEnd, med?.GetFhirResourceReference(), units, site);
	    }

        /// <summary>
        /// Convenience method for setting a basic subcutaneous injection dosage and timeframe in the doseevent
        /// </summary>
        /// <param name="valueId">Unique Id for this dose. This id will be stored in the FhirResource.Identifier property, and may be used by sub processes for bookkeeping and tracking</param>
        /// <param name="amountTaken"></param>
        /// <param name="timestampStart">Optional</param>
        /// <param name="timestampEnd">Optional</param>
        /// <param name="medicationRef">Optional</param>
        /// <param name="units"></param>
        /// <param name="site"></param>
        public void SetSubcuInjection(string valueId, double amountTaken, 
			DateTimeOffset? timestampStart, DateTimeOffset? timestampEnd, ResourceReference medicationRef,
			UnitOfMeasure units,
             InjectionSite site
			)
		{
			SetDosage(valueId,amountTaken,timestampStart,timestampEnd,medicationRef,units,FhirHelperMedStatement.Route.SubCutaneousRoute, site);
		}

        protected virtual void SetDosage(string valueId, double amountTaken,
            DateTimeOffset? timestampStart, DateTimeOffset? timestampEnd, ResourceReference medicationRef,
            UnitOfMeasure units,
            CodeableConcept route,
            InjectionSite site)
        {
            // Both guards and the medication check run before any field changes, so a rejected
            // call leaves the event unmodified.
            if (FhirResource == null)
            {
                throw new InvalidOperationException("Cannot SetValue on null FhirResource");
            }

            if (FhirResource.Subject == null)
            {
                throw new InvalidOperationException("Cannot set when FhirResource does not have a valid Patient Reference");
            }

            if (medicationRef == null)
            {
                throw new ArgumentNullException(nameof(medicationRef), "Medication reference cannot be null");
            }

            // Start must be set before end: the TimeStampEnd setter falls back to TimeStamp when
            // building the period.
            TimeStamp = timestampStart;
            TimeStampEnd = timestampEnd;
            Medication = medicationRef;
            DosageId = valueId;

            // Any previous dosage list is replaced, not appended to. Only the first Dosage and its
            // first DoseAndRate are read back by GetQuantity.
            FhirResource.Dosage = new List<Dosage>
            {
                new Dosage
                {
                    DoseAndRate = new List<Dosage.DoseAndRateComponent>
                    {
                        new Dosage.DoseAndRateComponent
                        {
                            // The double is converted to decimal, e.g. 4.5 units becomes 4.5m.
                            // Nothing here checks the value against MaximumInsulinDoseValue or
                            // MinimumInsulinDoseValue.
                            Dose = units.GetQuantity(Convert.ToDecimal(amountTaken))
                        }
                    },
                    Route = route
                }
            };
            this.InjectionSite = site;
        }

		public virtual void ClearDosage()
		{
			// The end is cleared first because the TimeStamp setter then nulls the whole Effective
			// element. InjectionSite is left as it is.
			TimeStampEnd = null;
			TimeStamp = null;
			Medication = null;
			DosageId = null;
		    FhirResource.Dosage?.Clear();
        }
		/// <summary>
		/// An optional parameter that can be used to supply schedule configurations and limits during doseevent creation
		/// </summary>
		[JsonIgnore]
		public DateTimeOffset? ScheduledTimestamp
		{
			get
			{
			    return FhirResource.GetDateTimeOffsetExtension(UriScheduledTimestamp);
			}
			set
			{
			    FhirResource.SetDateTimeOffsetExtension(UriScheduledTimestamp, value);
			}
		}

		
		[JsonIgnore]
		public bool? IsWithinScheduledTimeRange
		{
			get
			{
			    return FhirResource.GetBoolExtension(UriIsWithinScheduledTimeRange);
			}
			set
			{
			    FhirResource.SetBoolExtension(UriIsWithinScheduledTimeRange, value);
            }
		}
	}
}

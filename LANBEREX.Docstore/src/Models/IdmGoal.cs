/*
 * Wraps a FHIR Goal resource as a stored document for one user, exposing status, start and target
 * dates, category and a numeric target range through properties that read and write the resource
 * directly. Every such property is excluded from JSON, so its data is saved only inside the
 * resource. The constructor builds a planned, English-language Goal with one category and a
 * subject reference to the user, then records the subject id and start date. The target range sits
 * in an extension whose "measure" part copies the first category at the moment it is set.
 * FindActiveGoal combines IsActive and IsDateWithinRange to pick a goal that is live on a given
 * date.
 */
using LANBEREX.Docstore.Fhir;
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using Range = Hl7.Fhir.Model.Range;

namespace LANBEREX.Docstore.Models
{
    public class IdmGoal : FhirDocument<Goal>
    {
        /// <summary>
        /// Extension key under which SetTarget stores the measure and the detail range, and from
        /// which GetTarget reads the range back.
        /// </summary>
        public const string UriTarget = "http://hl7.org/fhir/StructureDefinition/goal-target";
        public const string UriBase = "http://www.bd.com/fhir/Goal";
        public const string UriGoalContentId = "http://www.bd.com/fhir/Goal#GoalContentId";
        public const string UriGoalContentLevelId = "http://www.bd.com/fhir/Goal#GoalContentLevelId";
        /// <summary>
        /// Dates are written at day precision, so the time of day and offset of a DateTimeOffset
        /// are dropped on write.
        /// </summary>
        private const string IsoDateFormat = "yyyy-MM-dd";


        public IdmGoal()
        { }


        /// <summary>
        /// id is turned into text with ToString, and user is dereferenced for its resource, name
        /// and id, so neither may be null.
        /// </summary>
        public IdmGoal(IdmUser user, CodeableConcept category, DateTimeOffset startDate, object id)
            : base(InitGoal(user, category, id))
        {
            // StartDate is set only after the base constructor has stored the Goal, because its
            // setter writes into FhirResource.
            SubjectId = user.Id;
            StartDate = startDate;
        }


        private static Goal InitGoal(IdmUser user, CodeableConcept category, object id)
        {
            Goal goal = new Goal
            {
                Id = id.ToString(),
                Subject = user.FhirResource.GetResourceReference(user.GetFormalHumanNameDisplayText()),
                Category = new List<CodeableConcept>() { category },
                LanguageElement = Fhir.FhirHelper.Language.Codes.EnglishUSA,
                LifecycleStatus = Goal.GoalLifecycleStatus.Planned
            };
            return goal;
        }


        [Newtonsoft.Json.JsonIgnore()]
        public ResourceReference Subject
        {
            get { return this.FhirResource.Subject; }
            set { this.FhirResource.Subject = value; }
        }


        [Newtonsoft.Json.JsonIgnore()]
        public Goal.GoalLifecycleStatus? Status
        {
            get { return this.FhirResource.LifecycleStatus; }
            set { this.FhirResource.LifecycleStatus = value; }
        }

        [Newtonsoft.Json.JsonIgnore()]
        public bool IsActive
        {
            get
            {
                // Proposed, planned, accepted and active count as live; a null status or any other
                // value, including on-hold, falls through to false.
                switch (this.FhirResource.LifecycleStatus)
                {
                    case Goal.GoalLifecycleStatus.Proposed:
                    case Goal.GoalLifecycleStatus.Planned:
                    case Goal.GoalLifecycleStatus.Accepted:
                    case Goal.GoalLifecycleStatus.Active:
                        return true;
                    case Goal.GoalLifecycleStatus.OnHold:
                    case Goal.GoalLifecycleStatus.Completed:
                    case Goal.GoalLifecycleStatus.Cancelled:
                    case Goal.GoalLifecycleStatus.EnteredInError:
                    case Goal.GoalLifecycleStatus.Rejected:
                    default:
                        return false;
                }
            }
        }

        public void SetStatusActive()
        {
            this.Status = Goal.GoalLifecycleStatus.Active;
        }

        public void SetStatusCancelled()
        {
            this.Status = Goal.GoalLifecycleStatus.Cancelled;
        }


        public void SetStatusAchieved()
        {
            this.Status = Goal.GoalLifecycleStatus.Completed;
        }

        /// <summary>
        /// Both ends are inclusive and a missing start or target date leaves that side open. Both
        /// stored dates come back as midnight with the local offset, so on the target day only
        /// instants up to that midnight pass, while any time on the start day passes.
        /// </summary>
        public bool IsDateWithinRange(DateTimeOffset date)
        {
            if (this.StartDate == null || this.StartDate <= date)
            {
                if (this.TargetDate != null)
                {
                    return this.TargetDate >= date;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return false;
            }
        }


        [Newtonsoft.Json.JsonIgnore()]
        public DateTimeOffset? StartDate
        {
            get { return this.DateTimeOffsetFromElement(this.FhirResource?.Start); }
            // Reading value.Value throws when null is assigned; only the yyyy-MM-dd part of the
            // value is kept.
            set { this.FhirResource.Start = new FhirDateTime(value.Value.ToString(IsoDateFormat)); }
        }


        [Newtonsoft.Json.JsonIgnore()]
        public DateTimeOffset? TargetDate
        {
            get
            {
                // Only the first target entry is read, so entries appended later by the setter
                // never change this result.
                return this.DateTimeOffsetFromElement(this.FhirResource?.Target?.FirstOrDefault());
            }
            set
            {
                // The first assignment creates the list with a Due date that keeps the full
                // offset. Later assignments append an entry with the date as Detail text, and the
                // getter keeps returning the first entry.
                if (this.FhirResource.Target == null)
                {
                    this.FhirResource.Target = new List<Goal.TargetComponent>()
                    {
                        new Goal.TargetComponent
                        {
                            Due = this.FdtFromDateTimeOffset(value)
                        }
                    };
                }
                else
                {
                    this.FhirResource.Target.Add(new Goal.TargetComponent()
                    {
                        Detail = new FhirString(value.Value.ToString(IsoDateFormat))
                    });
                }
            }
        }


        /// <summary>
        /// A missing value gives null, leaving Due unset.
        /// </summary>
        private FhirDateTime FdtFromDateTimeOffset(DateTimeOffset? dto)
        {
            if (dto.HasValue)
            {
                return new FhirDateTime((DateTimeOffset)dto);
            }
            return null;
        }


        /// <summary>
        /// Takes the date part of whatever parses from the element's text; a Target entry whose own
        /// text fails falls back to its Due, then to its Detail.
        /// </summary>
        private DateTimeOffset? DateTimeOffsetFromElement(object element)
        {
            DateTimeOffset? date = null;

            // A null element gives null text, TryParse fails and the result stays null unless the
            // element is a target entry.
            if (DateTimeOffset.TryParse(element?.ToString(), out var parsed))
            {
                // Taking DateTime.Date drops both time and offset; the resulting DateTime converts
                // back as midnight in the local time zone.
                date = parsed.DateTime.Date;
            }

            if(date == null && (element is Goal.TargetComponent target))
            {
                if (DateTimeOffset.TryParse(target.Due?.ToString(), out var dueDate))
                {
                    date = dueDate.DateTime.Date;
                }
                else
                {
                    DateTimeOffset.TryParse(target.Detail?.ToString(), out var detailDate);
                    // A Detail that does not parse leaves detailDate at DateTimeOffset.MinValue, not null.
                    date = detailDate;
                }
            }

            return date;
        }


        [Newtonsoft.Json.JsonIgnore()]
        public CodeableConcept Category
        {
            get
            {
                // Throws when Category is null or empty; the constructor always supplies exactly
                // one entry.
                return this.FhirResource.Category[0];
            }
            set
            {
                // Replaces every category with a single one; a target set earlier keeps the
                // measure it copied then.
                this.FhirResource.Category = new List<CodeableConcept>() { value };
            }
        }


        public void SetTarget(Quantity min, Quantity max)
        {
            // Only both bounds null clears the target. A range with one side missing is still
            // stored, so GetTargetMin or GetTargetMax can return null on its own.
            if (min == null && max == null)
            {
                this.SetTarget(null);
            }
            else
            {
                var range = new Range
                {
                    Low = min,
                    High = max,
                };

                this.SetTarget(range);
            }
        }


        public Quantity GetTargetMin()
        {
            return this.GetTarget()?.Low;
        }


        public Quantity GetTargetMax()
        {
            return this.GetTarget()?.High;
        }


        protected void SetTarget(Range range)
        {
            if (range == null)
            {
                this.FhirResource.RemoveExtension(UriTarget);
            }
            else
            {
                Extension ex = new Extension();
                // Copies the current first category so the stored target records what it measures.
                ex.SetExtension("measure", this.FhirResource?.Category?[0]);
                ex.SetExtension("detail", range);
                this.FhirResource.SetExtension(UriTarget, ex);
            }
        }


        protected Range GetTarget()
        {
            // Null when no target extension exists; otherwise the nested detail range is
            // extracted.
            var ex = this.FhirResource.GetExtensionValue<DataType>(UriTarget);
            return ex?.GetExtensionValue<Range>("detail");
        }


        /// <summary>
        /// Goals are checked in list order and the first that is both live and in range wins. A
        /// null list or no match yields false with target null.
        /// </summary>
        protected static bool FindActiveGoal<T>(List<T> goals, DateTimeOffset date, out T target)
            where T : IdmGoal, new()
        {
            if (goals != null)
            {
                foreach (T goal in goals)
                {
                    if (goal.IsActive && goal.IsDateWithinRange(date))
                    {
                        target = goal;
                        return true;
                    }
                }
            }

            target = null;
            return false;
        }


        [Newtonsoft.Json.JsonIgnore()]
        public string GoalContentId
        {
            // Getter tolerates a missing resource via the null-conditional, but the setter
            // dereferences FhirResource and needs it present.
            get { return this.FhirResource?.GetStringExtension(UriGoalContentId); }
            set { this.FhirResource.SetStringExtension(UriGoalContentId, value); }
        }


        [Newtonsoft.Json.JsonIgnore()]
        public string GoalContentLevelId
        {
            get { return this.FhirResource?.GetStringExtension(UriGoalContentLevelId); }
            set { this.FhirResource.SetStringExtension(UriGoalContentLevelId, value); }
        }


    }
}

namespace LANBEREX.Docstore.Models
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class BasalProgram : DocBaseModel
    {
        public const string IdPrefix = "bsl";

        public BasalProgram()
        {
        }

        public BasalProgram(IdmUser user)
        {
            if (user == null)
            {
                throw new ArgumentNullException(nameof(user));
            }

            this.SubjectId = user.Id;
            this.Id = CreateId(user);
        }

        public static string CreateId(IdmUser user)
        {
            // A new GUID each call, so every program gets a fresh id; user must not be null here.
            return "bsl.." + user.Id + IdSeparator + Guid.NewGuid().ToString();
        }

        public string Name { get; set; }

        public List<BasalRate> Rates { get; set; }

        public bool IsActive { get; set; }

        public BasalProgramDeactivatedBy DeactivatedBy { get; set; }

        /// <summary>
        /// Sums rate times hours per segment; for example 0.5 U/h from 00:00 to 06:00 gives 3.0
        /// units. An end of 00:00 counts as midnight at the end of the day; any other end before
        /// start gives a negative part.
        /// </summary>
        public static double UnitsToBeAdministered(IEnumerable<BasalRate> rates)
        {
            return rates.Sum(x => (double)x.UnitsPerHour * ((x.EndTime == TimeSpan.Zero ? TimeSpan.FromDays(1) : x.EndTime) - x.StartTime).TotalHours);
        }
    }
}

/*
 * Stores a per-user suspension document with a start time, an expiration and an active basal
 * program id. Each id is made unique by a new GUID.
 */
using LANBEREX.Docstore.Internal;
using System;

namespace LANBEREX.Docstore.Models
{
    public class InsulinSuspension : DocBaseModel
    {
        public const string IdPrefix = "susp";

        #region Public Constructors

        public InsulinSuspension()
        {
        }

        public InsulinSuspension(IdmUser user)
        {
            Id = CreateId(user);
            StartTime = DateTimeOffset.Now;
        }

        public InsulinSuspension(IdmUser user, double runtime)
        {
            Id = CreateId(user);
            StartTime = DateTimeOffset.Now;
            // runtime is in hours and may be fractional: 1.5 puts Expiration 90 minutes after
            // StartTime. The one-argument constructor leaves Expiration at
            // DateTimeOffset.MinValue.
            Expiration = StartTime.AddHours(runtime);
        }

        #endregion // Public Constructor

        #region Public Properties

        public DateTimeOffset StartTime { get; set; }
        public DateTimeOffset Expiration { get; set; }
        
        public string ActiveBasalProgramId { get; set; }

        #endregion // Public Properties

        #region Public Methods

        public static string CreateId(IdmUser user)
		{
            // user must not be null, and each call gives a different id.
            return IdPrefix + ".." + user.Id + IdSeparator + Guid.NewGuid().ToString();
		}

        #endregion // Public Methods
    }
}

/*
 * Holds a temporary basal setting for one user, given either as a percentage or as a flat rate.
 * The constructor sets the subject to the user and gives the setting a unique id.
 */
using System;

namespace LANBEREX.Docstore.Models
{
    public class TemporaryBasal : DocBaseModel
    {
        public const string IdPrefix = "tbsl";

        public TemporaryBasal() { }

        public TemporaryBasal(IdmUser user)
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
            // The id is the prefix, the user id, IdSeparator and a fresh GUID, so each call yields
            // a new id.
            return IdPrefix + ".." + user.Id + IdSeparator + Guid.NewGuid().ToString();
        }

        public int? Percentage { get; set; }

        public decimal? FlatRate { get; set; }
    }
}

using System;
using System.Linq;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// <para>
    /// Encapsulates a simple event log entry as a DocBase implementation. An event log entry can be considered to be the most primitive form of tick log entry, as it exists only to record the string id of
    /// an event that may have otherwise been lost. You may use this class to record a distinct occurance that you don't intend to read back from couch, 
    /// such as app or platform level events not necessarily tied to any user data. In this case you can omit the user parameter in the constructor and
    /// save the doc directly to a known server (not via a tick or tock).
    /// </para>
    /// <para>
    /// Note that you may create a class that derives from EventLogEntry to extend its functionality with any number of properties or specialized id generator - 
    /// the class is marked as Abstract specifically to make it clear that you will want to use it as a base for some more specialized doc structure, rather than as an end consumed class all on its own.
    /// </para>
    /// </summary>
    public abstract class EventLogEntry : DocBaseModel
    {
        public const string IdPrefix = "evt";

        /// <summary>
        /// Create an empty event log entry
        /// </summary>
        public EventLogEntry() 
        {
            
        }

        /// <summary>
        /// Create an event log entry with the given user - the user id will be used to generate the doc Id (see CreateId)
        /// </summary>
        /// <param name="user"></param>
        public EventLogEntry(IdmUser user)
        {
            // The user id is required because it is embedded in the generated document id.
            if (user == null) throw new ArgumentNullException(nameof(user));
            Id = CreateId(user);
            SubjectId = user.Id;
        }

        public static string CreateId(IdmUser user)
        {
            if (user == null) throw new ArgumentNullException(nameof (user));

            // A new Guid is used on each call, so ids for the same user never repeat and cannot be
            // recomputed later. The layout is "evt.." + user id + IdSeparator + guid.
            return IdPrefix + ".." + user.Id + IdSeparator + Guid.NewGuid().ToString();
        }
    }
}

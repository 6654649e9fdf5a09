/*
 * Analytics event kinds, each mapped to its display string through a Description attribute.
 */
using System.ComponentModel;

namespace LANBEREX.Docstore.Models
{
	public enum AmplitudeEventType
    {
        [Description("Auth - Email Opt-in")]
        AuthEmailOptIn
    }
}

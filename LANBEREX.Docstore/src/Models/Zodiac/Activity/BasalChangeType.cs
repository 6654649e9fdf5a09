/*
 * Kinds of basal change; Unknown is -1 and Creation is the zero default.
 */
namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
	public enum BasalChangeType
	{
		Unknown = -1,
		Creation = 0,
		Modification = 1,
		Deletion = 2
	}
}

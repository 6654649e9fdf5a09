namespace LANBEREX.Docstore.Models.Zodiac.Activity
{
	/// <summary>
	/// Unknown is -1, so the zero default means Creation.
	/// </summary>
	public enum PresetStatus
	{
		/// <summary>
		/// Unknown.
		/// </summary>
		Unknown = -1,
		/// <summary>
		/// Creation.
		/// </summary>
		Creation = 0,
		/// <summary>
		/// Modification.
		/// </summary>
		Modification = 1,
		/// <summary>
		/// Deletion.
		/// </summary>
		Deletion = 2
	}
}

using LANBEREX.Docstore.Models;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Auth
{
	/// <summary>
	/// User wide state that can be shared between authenticated clients
	/// </summary>
	public class StateShare : DocBaseModel
	{
		/// <summary>
		/// Ids take the form "ss..{subjectId}". For example, subject "abc" gives "ss..abc".
		/// </summary>
		public const string IdPrefix = "ss";

		[JsonProperty("sessionTerminated")]
		public bool SessionTerminated { get; set; }

		public StateShare()
		{
		}

		public StateShare(IdmUser idmUser)
		{
			// Both Id and SubjectId are taken from GetNonPhiId, not from the raw user id.
			string nonPhiId = IdmUser.GetNonPhiId(idmUser.Id);
			this.Id = CreateId(nonPhiId);
			this.SubjectId = nonPhiId;
		}

		public static string CreateId(string subjectId)
		{
			return $"{StateShare.IdPrefix}..{subjectId}";
		}
	}
}

/*
 * Carries string lists of tags, entities and intents, with Count defaulting to 1 and MaxDistance
 * to 20.
 */
using System.Collections.Generic;

namespace LANBEREX.Docstore.Content
{
	public class ContentRecommendationRequest
	{
		/// <summary>
		/// The lists start empty, not null.
		/// </summary>
		public List<string> ContentTags = new List<string>();
		public List<string> Entities = new List<string>();
		public List<string> Intents = new List<string>();
		public int Count = 1;
		public float MaxDistance = 20;
		public ContentRecommendationRequest()
		{
		}
	}
}

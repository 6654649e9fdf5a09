/*
 * Pairs an Id with a float Distance in public fields.
 */
namespace LANBEREX.Docstore.Content
{
	public class ContentRecommendationResponse
	{
		public string Id;
		public float Distance;
		public ContentRecommendationResponse()
		{
		}
	}
}

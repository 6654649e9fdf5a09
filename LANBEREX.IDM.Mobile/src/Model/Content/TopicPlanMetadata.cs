/*
 * Pairs a TopicPlan with per-article view metadata and progress fields. Articles starts as an
 * empty list, so callers can add to it without a null check.
 */
using System.Collections.Generic;
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class TopicPlanMetadata
    {
        public TopicPlan TopicPlan { get; set; }
        public List<ArticleMetadata> Articles { get; set; } = new List<ArticleMetadata>();

        public double PercentCompleted { get; set; }
        public int NumberOfLessonsLeft { get; set; }
        public bool IsLocked { get; set; }
    }
}

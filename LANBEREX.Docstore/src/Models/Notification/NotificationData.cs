
/*
 * Carries the text and state of one notification, such as its title, descriptions, priority,
 * status and category, with ids made by CreateId.
 */
namespace LANBEREX.Docstore.Models.Notification
{
    public class NotificationData : DocBaseModel
    {
        public const string IdPrefix = "not";
        public string Type { get; set; }
        public string Title { get; set; }
        public string ActionText { get; set; }
        public string Description { get; set; }
        public string LongDescription { get; set; }
        public bool ActionTaken { get; set; }
        public NotificationPriority Priority { get; set; }
        public NotificationStatus Status { get; set; }
        public NotificationGenre Genre { get; set; }
        public NotificationSubGenre SubGenre { get; set; }
        public NotificationCategories Category { get; set; }
        public NotificationAudioTypes AudibleAlarmType { get; set; }
        public double TotalHours { get; set; }
        public int InstanceId { get; set; }

        public NotificationData() : base()
        {
            // Sets the false default explicitly, so a new notification starts with no action
            // taken.
            ActionTaken = false;
        }

        /// <summary>
        /// Returns "not.." plus a new GUID, the same prefix-and-GUID form used by the other
        /// notification models.
        /// </summary>
        public static string CreateId()
        {
            return IdPrefix + ".." + System.Guid.NewGuid().ToString();
        }
    }
}

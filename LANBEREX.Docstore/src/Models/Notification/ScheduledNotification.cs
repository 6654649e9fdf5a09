/*
 * Pairs a NotificationData with the date it is scheduled for; CreateId gives ids of the form
 * "scn.." plus a new GUID.
 */
using LANBEREX.Docstore.Models.Notification;
using Newtonsoft.Json;
using System;

namespace LANBEREX.Docstore.Models.Notification
{
    public class ScheduledNotification : DocBaseModel
    {
        public const string IdPrefix = "scn";
        public NotificationData NotificationData { get; set; }
        public DateTimeOffset ScheduledDate { get; set; }
        public static string CreateId()
        {
            return IdPrefix + ".." + System.Guid.NewGuid().ToString();
        }
    }
}

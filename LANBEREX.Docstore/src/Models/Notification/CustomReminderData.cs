/*
 * Stores one user reminder: its kind, repeat pattern, message, active flag and a TimeSpan time,
 * with ids made by CreateId.
 */
using System;
using Newtonsoft.Json;

namespace LANBEREX.Docstore.Models.Notification
{
    public class CustomReminderData : DocBaseModel
    {
        /// <summary>
        /// Explicit values fix the stored numbers; None is 0, which is also the value of an unset
        /// property.
        /// </summary>
        public enum CustomReminderType
        {
            None = 0,
            BloodGlucose = 1,
            Mealtime = 2,
            Custom = 3,
        }
        public enum CustomReminderTiming
        {
            None = 0,
            Daily = 1,
            Weekdays = 2,
            Weekends = 3,
            Once = 4,
        }
        public const string IdPrefix = "crd";
        
        public CustomReminderType ReminderType { get; set; }
        
        public CustomReminderTiming ReminderTiming { get; set; }
        
        public string Message { get; set; }
        
        public bool IsActive { get; set; }
        
        public TimeSpan Time { get; set; }

        public CustomReminderData() : base()
        {
        }

        /// <summary>
        /// Produces "crd.." followed by a new GUID, so each call gives a fresh id.
        /// </summary>
        public static string CreateId()
        {
            return IdPrefix + ".." + System.Guid.NewGuid().ToString();
        }
    }
}

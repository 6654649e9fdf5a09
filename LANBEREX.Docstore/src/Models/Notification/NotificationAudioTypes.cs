using System;

namespace LANBEREX.Docstore.Models.Notification
{
    /// <summary>
    /// High level indication of the TYPE of audio to accompany this alert
    /// </summary>
    public enum NotificationAudioTypes
    {
        /// <summary>
        /// None is 0, so a notification has no audio by default.
        /// </summary>
        None,
        Single,
        Pulse
    }
}

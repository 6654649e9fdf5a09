/*
 * Holds a slim-sync completion flag and the time a sync-in-progress display started.
 */
using System;
namespace LANBEREX.IDM.Mobile.Messages
{
    public class AnalyticSyncMessage
    {
        public bool IsSlimSyncComplete { get; set; }

        public DateTimeOffset SyncInProgressDisplayedStart { get; set; }
    }
}

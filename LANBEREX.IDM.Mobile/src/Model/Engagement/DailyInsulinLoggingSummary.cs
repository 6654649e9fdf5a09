/*
 * Pairs a day's timestamp with the list of dose events logged that day.
 */
using System;
using System.Collections.Generic;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Model.Engagement
{
    public class DailyInsulinLoggingSummary
    {
        public DateTimeOffset DateTime { get; set; }

        public IList<IDoseEvent> DoseEvents;
    }
}

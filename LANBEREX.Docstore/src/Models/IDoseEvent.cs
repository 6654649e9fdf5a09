/*
 * Contract for a dose: an optional, settable timestamp plus a read-only medication id, dosage
 * quantity and injection site.
 */
using System;

namespace LANBEREX.Docstore.Models
{
    public interface IDoseEvent
    {
        DateTimeOffset? TimeStamp { get; set; }
        string MedicationId { get; }
        BDQuantity Dosage { get; }
        InjectionSite.InjectionSites Site { get; }
    }
}

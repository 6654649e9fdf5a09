using System;

namespace LANBEREX.Docstore.Models
{
    /// <summary>
    /// One blood glucose reading as logged and read back through <see cref="BGEvents"/>.
    /// </summary>
    public class BloodGlucoseLogEntry
    {
        public string Id { get; set; }

        public DateTimeOffset DateTime { get; set; }

        public BDQuantity Quantity { get; set; }
    }
}

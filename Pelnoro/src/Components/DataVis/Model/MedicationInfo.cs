using LANBEREX.Docstore.Models;
using SkiaSharp;

namespace Pelnoro.Components.DataVis.Model
{
    /// <summary>
    /// One medication's summed dose in an insulin bar, with the paint of its colour.
    /// </summary>
    public class MedicationInfo
    {
        public string MedicationId { get; set; }
        public string MedicationName { get; set; }
        public BDQuantity Dosage { get; set; }
        public SKPaint Paint { get; set; }
    }
}

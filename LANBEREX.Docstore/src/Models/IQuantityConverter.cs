/*
 * Contract for converting a BDQuantity into the requested UnitOfMeasure.
 */
using LANBEREX.Docstore.Fhir;

namespace LANBEREX.Docstore.Models
{
    public interface IQuantityConverter
    {
        BDQuantity Convert(BDQuantity from, UnitOfMeasure to);
    }
}

/*
 * Registry of measurement units, each identified by a system and a code, that builds FHIR Quantity
 * and Range values and maps quantities back to units. Every constructed instance registers itself
 * in one shared static dictionary under "system:code", and the first instance for a key is the one
 * kept. Lookups accept a full key or a bare code, and a bare code is tried under the UCUM system
 * URI. Equality and hashing use the same key, so the display unit text plays no part in identity.
 */
using Hl7.Fhir.Model;
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Fhir
{
    /// <summary>
    /// These use the "UnitsOfMeasure" Fhir 'coding system', http://unitsofmeasure.org
    /// </summary>
    public sealed class UnitOfMeasure
    {
        /// <summary>
        /// Filled only from the constructor via RegisterUnit; it is never cleared.
        /// </summary>
        private static Dictionary<string, UnitOfMeasure> AllUnits = new Dictionary<string, UnitOfMeasure>();


        private readonly string System;
        private readonly string Unit;
        private readonly string Code;


        public static UnitOfMeasure MilligramsPerDeciliter => FhirHelperUnits.MilligramsPerDeciliter;
        public static UnitOfMeasure MillimolesPerLiter => FhirHelperUnits.MillimolesPerLiter;
        public static UnitOfMeasure MilliLiters => FhirHelperUnits.MilliLiters;
        public static UnitOfMeasure Percent => FhirHelperUnits.Percent;
        public static UnitOfMeasure Count => FhirHelperUnits.Count;
        public static UnitOfMeasure GramsPerInsulinUnit => FhirHelperUnits.GramsPerInsulinUnit;
        public static UnitOfMeasure InsulinUnit => FhirHelperUnits.InsulinUnit;

        public static void RegisterUnit(UnitOfMeasure uom)
        {
            // A duplicate key is ignored, so GetUnit keeps returning the first instance even if a
            // later one has different display text.
            if (AllUnits.ContainsKey(uom.ToKey()) == false)
            {
                AllUnits.Add(uom.ToKey(), uom);
            }
        }
        public static UnitOfMeasure GetUnit(string system, string code)
        {
            return GetUnit(GetKey(system, code));
        }

        /// <summary>
        /// The argument is tried as a full key first, then as a code under the UCUM system URI. For
        /// example, "mg/dL" misses the first lookup and is then found as the UCUM key for "mg/dL".
        /// A null argument makes TryGetValue throw.
        /// </summary>
        public static UnitOfMeasure GetUnit(string keyorcode)
        {
            UnitOfMeasure retUom = null;

            // Look up the Key first
            if (AllUnits.TryGetValue(keyorcode, out retUom) == true)
            {
                return retUom;
            }

            // The to the FHIR patter key
            if (AllUnits.TryGetValue(GetKey("http://unitsofmeasure.org", keyorcode), out retUom) == true)
            {
                return retUom;
            }

            return null;
        }

        /// <summary>
        /// Example: system "s" and code "mg" give "s:mg"; a null system gives ":mg".
        /// </summary>
        public static string GetKey(string system, string code)
        {
            return $"{system}:{code}";
        }

        /// <summary>
        /// Only System and Code are used, so the quantity's Unit text is ignored. Combinations that
        /// were never registered give null.
        /// </summary>
        public static UnitOfMeasure FromQuantity(Quantity quantity)
        {
            if (quantity == null)
            {
                return null;
            }
            return GetUnit(quantity.System, quantity.Code);
        }

        // you can create your own for proprietary units.
        public UnitOfMeasure(string system, string unit, string code)
        {
            this.System = system;
            this.Unit = unit;
            this.Code = code;
            // Because registration happens here, creating an instance makes it findable. A second
            // instance with an existing key still works but is not the one GetUnit returns.
            RegisterUnit(this);
        }

        /// <summary>
        /// Units with the same system and code are equal even when their display units differ.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as UnitOfMeasure;
            return other != null && this.ToKey().Equals(other.ToKey());
        }

        public override int GetHashCode()
        {
            return this.ToKey().GetHashCode();
        }

        /// <summary>
        /// Returns the display unit text, not the key.
        /// </summary>
        public override string ToString()
        {
            return Unit;
        }

        public string ToKey()
        {
            return GetKey(System, Code);
        }

        public Quantity GetQuantity(decimal? value)
        {
            return new Quantity()
            {
                Code = this.Code,
                System = this.System,
                Unit = this.Unit,
                Value = value
            };
        }

        /// <summary>
        /// Only the bounds that are supplied are set. For example, (3, null) gives Low 3 and no
        /// High, and (null, null) gives an empty Range.
        /// </summary>
        public Hl7.Fhir.Model.Range GetQuantityRange(decimal? min, decimal? max)
        {
            Hl7.Fhir.Model.Range retRange = new Hl7.Fhir.Model.Range();
            if (min.HasValue == true)
            {
                retRange.Low = GetQuantity(min);
            }
            if (max.HasValue == true)
            {
                retRange.High = GetQuantity(max);
            }
            return retRange;
        }

        public string GetSystem() { return this.System; }
        public string GetCode() { return this.Code; }

    }
}

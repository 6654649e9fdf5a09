/*
 * Stores a decimal value together with a unit key, serialized under short JSON names, and gives it
 * comparison, arithmetic and display. The unit key is turned back into a UnitOfMeasure by TheUnit.
 * Every comparison, sum and difference first converts the right operand into the left operand's
 * unit through ConvertTo, which asks each registered converter in turn. Equality reuses that
 * ordering, so two quantities in convertible units with the same converted value are equal. Units
 * that cannot be converted make the ordering throw but make Equals return false.
 */
using LANBEREX.Docstore.Fhir;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace LANBEREX.Docstore.Models
{
    public class BDQuantity : IComparable
    {
        [JsonProperty("uom")]
        public string Unit { get; protected set; }
        [JsonProperty("val")]
        public decimal Value { get;  protected set; }


		/// <summary>
		/// Only the unit's key is stored; TheUnit resolves it again whenever it is needed.
		/// </summary>
		public BDQuantity(decimal value, UnitOfMeasure unit)
		{
            Value = value;
            Unit = unit.ToKey();
        }

        /// <summary>
        /// Leaves Unit null and Value zero until the properties are set, for example by JSON
        /// deserialization.
        /// </summary>
        public BDQuantity()
        {

        }

        public UnitOfMeasure TheUnit()
        {
            return UnitOfMeasure.GetUnit(Unit);
        }


        #region operator overloads
        static public bool operator ==(BDQuantity left, BDQuantity right)
        {
            // ReferenceEquals is used because == here would call this same operator again.
            if (Object.ReferenceEquals(left, null))
                return Object.ReferenceEquals(right, null);
            return left.Equals(right);
        }

        public static bool operator !=(BDQuantity left, BDQuantity right)
        {
            return !(left == right);
        }

        public static bool operator <(BDQuantity left, BDQuantity right)
        {
            return BDQuantity.Compare(left, right) < 0;
        }

        public static bool operator >(BDQuantity left, BDQuantity right)
        {
            return BDQuantity.Compare(left, right) > 0;
        }

        public static bool operator <=(BDQuantity left, BDQuantity right)
        {
            return BDQuantity.Compare(left, right) <= 0;
        }
        public static bool operator >=(BDQuantity left, BDQuantity right)
        {
            return BDQuantity.Compare(left, right) >= 0;
        }


        public static BDQuantity operator +(BDQuantity left, BDQuantity right)
        {
            // The result always takes the left operand's unit. When no converter handles the pair,
            // ConvertTo returns null and reading newRight.Value throws.
            BDQuantity newRight = right.ConvertTo(left.TheUnit());
            return new BDQuantity(left.Value + newRight.Value, left.TheUnit());
        }

        public static BDQuantity operator -(BDQuantity left, BDQuantity right)
        {
            BDQuantity newRight = right.ConvertTo(left.TheUnit());
            return new BDQuantity(left.Value - newRight.Value, left.TheUnit());
        }

        public static decimal operator /(BDQuantity left, decimal constant)
        {
            // A zero value returns 0 before dividing, so 0 divided by 0 yields 0 instead of
            // throwing; a nonzero value divided by 0 still throws.
            if (left.Value == 0) return 0;
            return decimal.Divide(left.Value , constant);
        }
        #endregion

        static int Compare(BDQuantity left, BDQuantity right)
        {
            // Null sorts first: null against a quantity gives -1, a quantity against null gives 1,
            // and two nulls give 0.
            if (left == null || right == null)
            {
                if (left == null && right == null) return 0;
                return left == null ? -1 : 1;
            }
            // Convert to one units
            BDQuantity conright = right.ConvertTo(left.TheUnit());

            if (conright == null) throw new ArgumentException("Incomparable Units");
            return left.Value.CompareTo(conright.Value);
        }

        public int CompareTo(object obj)
        {
            BDQuantity other = obj as BDQuantity;
            // Any object that is not a BDQuantity, including null, sorts before this instance.
            if (other == null) return 1;
            return Compare(this, other);
        }

        public override bool Equals(object obj)
        {
            BDQuantity other = obj as BDQuantity;
            if (other == null) return false;
            try
            {
                return Compare(this, other) == 0;
            }
            catch (ArgumentException)
            {
                // Units that no converter can relate count as unequal instead of propagating the
                // exception.
                return false;
            }
        }


        public override string ToString()
        {
            return ToString(CultureInfo.CurrentCulture);
        }

        public string ToString(CultureInfo cultureInfo)
        {
            string unit = UnitString(cultureInfo);
            string value = ValueString(cultureInfo);

            // If the unit cannot be resolved, only the number is shown; an empty number string
            // also suppresses the unit.
            if (unit == null) return value;
            if (String.IsNullOrEmpty(value)) return value;
            var output = new StringBuilder(value);
            output.AppendFormat(cultureInfo, " ");
            output.AppendFormat(cultureInfo, unit);
            return output.ToString();
        }

        public override int GetHashCode()
        {
            // The hash depends only on the unit key, not on the value.
            if (Unit == null) return 0;
            return Unit.GetHashCode();
        }

        public bool IsConvertible(UnitOfMeasure to)
        {
            return ConvertTo(to) != null;
        }

        public static List<IQuantityConverter> Converters =
            new List<IQuantityConverter>()
            {
                new GlucoseConverter()
            };
        /// <summary>
        /// Converts one UOM unit to another unit.
        /// </summary>
        public BDQuantity ConvertTo(UnitOfMeasure to)
        {
            if (to == null) throw new ArgumentException("To Unit may not be null");
            // Converters are tried in list order and the first non-null result wins. A null return
            // means no converter handles this pair, which IsConvertible relies on.
            foreach (var custom in Converters)
            {
                BDQuantity newValue = custom.Convert(this, to);
                if (newValue != null) return newValue;
            }

            return null;
        }

        public string ValueString(CultureInfo culture)
        {
            // Zero is handled separately because the "#.#" format would render it as an empty
            // string.
            if (this.Value.Equals(0)) return "0";


            // Rounds to at most one decimal and drops trailing zeros: 5.26 gives "5.3", 5.0 gives
            // "5", and 0.04 gives an empty string.
            return Value.ToString("#.#", culture);
        }

        public string UnitString(CultureInfo culture)
        {
            var unit = TheUnit();
            // Returning null here makes ToString show the number without a unit.
            if (unit == null) return null;
            return unit.ToString();
        }
    }

}

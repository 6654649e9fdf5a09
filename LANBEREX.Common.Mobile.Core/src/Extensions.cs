using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace LANBEREX.Common.Mobile.Core
{
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Merges values into dictionary, where later values overwrite existing keys. A null key is
        /// skipped, and null values or Keys do nothing.
        /// </summary>
        public static void Add(this IDictionary dictionary, IDictionary values)
        {
            if (values?.Keys != null)
            {
                foreach (var k in values.Keys)
                {
                    object val = null;
                    if (null != k)
                    {
                        val = values[k];
                        if (dictionary.Contains(k))
                        {
                            dictionary[k] = val;
                        }
                        else
                        {
                            dictionary.Add(k, val);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Object extensions.
    /// </summary>
    public static class ObjectExtensions
    {
        /// <summary>
        /// Convert a dictionary with key-values to an object where the fields map directly.
        /// </summary>
        /// <returns>The object.</returns>
        /// <param name="source">Source.</param>
        /// <typeparam name="T">The 1st type parameter.</typeparam>
        public static T ToObject<T>(this IDictionary<string, object> source)
            where T : class, new()
        {
            // Each key must name a writable public property. A missing name makes
            // GetRuntimeProperty return null and throws NullReferenceException, and a mismatched
            // value type throws from SetValue.
            var someObject = new T();
            var someObjectType = someObject.GetType();

            foreach (var item in source)
            {
                someObjectType
                         .GetRuntimeProperty(item.Key)
                         .SetValue(someObject, item.Value, null);
            }

            return someObject;
        }

        /// <summary>
        /// Convert a source object to a minimal description utilizing a type, key-value dictionary.
        /// </summary>
        /// <returns>The object dictionary.</returns>
        /// <param name="source">Source.</param>
        public static IDictionary<string, object> AsObjectDictionary(this object source)
        {
            var output = new Dictionary<string, object>();
            foreach (var prop in
                     // note: the pcl's 5 contract doesn't support BindingFlags, so this is the next best approximation
                     // to look for public, non-static properties.
                     source.GetType().GetRuntimeProperties().Where(x => !x.GetIndexParameters().Any()))
            {
                // only get public getters.
                if (prop.GetMethod != null && prop.GetMethod.IsPublic)
                {
                    // A getter that throws during GetValue is propagated. The silenceErrors flag
                    // in AsStringDictionary does not cover that stage.
                    output.Add(prop.Name, prop.GetValue(source, null));
                }
            }
            return output;
        }

        /// <summary>
        /// Convert a source object to a string-string mapping, where the string value portion of the tuple is
        /// done via calling object.ToString()
        /// </summary>
        /// <param name="source">the object to convert to a key-value pair</param>
        public static Dictionary<string, string> AsStringDictionary(this object source, bool silenceErrors = false)
        {
            var objDict = AsObjectDictionary(source);
            var output = new Dictionary<string, string>();
            foreach (var kvp in objDict)
            {
                if (objDict[kvp.Key] is null)
                {
                    output.Add(kvp.Key, null);
                }
                else
                {
                    try
                    {
                        output.Add(kvp.Key, kvp.Value.ToString());
                    }
                    catch (Exception)
                    {
                        if (silenceErrors)
                        {
                            // With silenceErrors set, a failing ToString gives the marker value
                            // instead of aborting the whole conversion.
                            output.Add(kvp.Key, "ToStringFailed");
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            return output;
        }

        /// <summary>
        /// Determines whether the type of the given object is assignable to the given generic type definition.
        /// </summary>
        /// <returns><c>true</c>, if assignable to generic type was ised, <c>false</c> otherwise.</returns>
        /// <param name="obj">The object to check.</param>
        /// <param name="genericType">The generic type definition.</param>
        public static bool IsAssignableToGenericType(this object obj, Type genericType)
        {
            return obj.GetType().IsAssignableToGenericType(genericType);
        }

        /// <summary>
        /// Determines whether the given type, one of its interfaces or one of its base types is built from
        /// the given generic type definition.
        /// </summary>
        /// <returns><c>true</c>, if assignable to generic type was ised, <c>false</c> otherwise.</returns>
        /// <param name="givenType">The type to check.</param>
        /// <param name="genericType">The generic type definition.</param>
        public static bool IsAssignableToGenericType(this Type givenType, Type genericType)
        {
            // ImplementedInterfaces includes the ones inherited from base types, so the recursion
            // below only needs to check the base classes' own generic definitions.
            var interfaceTypes = givenType.GetTypeInfo().ImplementedInterfaces;

            foreach (var it in interfaceTypes)
            {
                if (it.GetTypeInfo().IsGenericType && it.GetGenericTypeDefinition() == genericType)
                {
                    return true;
                }
            }

            if (givenType.GetTypeInfo().IsGenericType && givenType.GetGenericTypeDefinition() == genericType)
            {
                return true;
            }

            Type baseType = givenType.GetTypeInfo().BaseType;
            if (baseType == null) return false;

            // Walks up the base chain until object, whose BaseType is null. For List<int> and
            // typeof(IEnumerable<>) the result is true from the interface loop.
            return IsAssignableToGenericType(baseType, genericType);
        }

        /// <summary>
        /// Determines whether this instance is sub class or same type as the specified type.
        /// </summary>
        /// <returns><c>true</c> if this instance is sub class or same type as the specified type; otherwise, <c>false</c>.</returns>
        /// <param name="givenType">Given type.</param>
        /// <param name="parentClass">Type to compare.</param>
        public static bool IsSubClassOrSameTypeAs(this Type givenType, Type parentClass)
        {
            // IsSubclassOf is false for interfaces and for the type itself, so the equality check
            // adds the same-type case. Implementing an interface still returns false.
            return givenType.GetTypeInfo().IsSubclassOf(parentClass) || givenType == parentClass;
        }

        public static bool IsSubClassOrSameTypeAs<T>(this object obj)
        {
            return obj.GetType().IsSubClassOrSameTypeAs(typeof(T));
        }

        public static bool IsSubClassOrSameTypeAs<T>(this Type type)
        {
            return type.IsSubClassOrSameTypeAs(typeof(T));
        }

        // avoids forcing a cast to object
        public static bool IsNullableType(this Type type)
        {
            return type.GetTypeInfo().IsGenericType && type.GetGenericTypeDefinition().Equals(typeof(Nullable<>));
        }
    }

    public static class ObservableExtensions
    {
        public static void ReplaceAllItems<T>(this ObservableCollection<T> collection, IEnumerable<T> newValues)
        {
            // Each Clear and Add raises its own change notification, so a bound view sees one
            // reset followed by one add per item.
            if (collection.Any())
                collection.Clear();
            // Any() then foreach enumerates newValues twice, so a one-shot sequence would add
            // nothing.
            if (newValues != null && newValues.Any())
                foreach (var item in newValues)
                {
                    collection.Add(item);
                }
        }
    }

    public class SmartConcurrentDictionary<Key, Value>
    {
        private readonly Dictionary<Key, Value> _map = new Dictionary<Key, Value>();

        /// <summary>
        /// Returns a copy of the values taken under the lock, so enumerating it is safe while
        /// another thread modifies the map.
        /// </summary>
        public ICollection<Value> Values
        {
            get
            {
                lock (_map) { return _map.Values.ToList(); }
            }
        }

        public bool TryGetValue(Key key, out Value value)
        {
            lock (_map)
            {
                return _map.TryGetValue(key, out value);
            }
        }

        public void Clear()
        {
            lock (_map)
            {
                _map.Clear();
            }
        }

        public bool TryAdd(Key key, Value value)
        {
            lock (_map)
            {
                // The check and the add happen under the same lock, so two threads adding the same
                // key cannot both succeed. It also avoids Dictionary.Add throwing on a duplicate.
                var res = !_map.ContainsKey(key);

                if (res)
                    _map.Add(key, value);

                return res;
            }
        }

        public bool TryRemove(Key key)
        {
            lock (_map)
            {
                return _map.Remove(key);
            }
        }

        public bool ContainsKey(Key key)
        {
            lock (_map)
            {
                return _map.ContainsKey(key);
            }
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// Truncate the specified String.
        /// </summary>
        /// <returns>truncated string.</returns>
        /// <param name="source">Source.</param>
        /// <param name="maxChars">Max chars.</param>
        public static string Truncate(this String source, int maxChars)
        {
            // Strings shorter than or equal to maxChars come back unchanged. For example, "abcdef"
            // with 4 gives "abcd". A negative maxChars throws from Substring.
            if (null == source || source.Length < maxChars)
            {
                return source;
            }

            return source.Substring(0, maxChars);
        }

        /// <summary>
        /// Makes strings Title-Cased (first-letter capital)
        /// </summary>
        /// <param name="s">the string to make title cased (first-letter capital)</param>
        /// <returns></returns>
        public static string ToTitleCase(this string s)
        {
            // Null or whitespace-only input returns an empty string, not null. Casing uses the
            // current culture, and every character after the first is lowercased, so "mcDONALD"
            // becomes "Mcdonald".
            if (string.IsNullOrWhiteSpace(s))
                return string.Empty;
            if (s.Length == 1)
                return s.Substring(0, 1).ToUpper();
            else
                return s.Substring(0, 1).ToUpper() + s.Substring(1).ToLower();
        }

        /// <summary>
        /// Attempts to parse a double value from a string, using a culture-specific decimal separator
        /// </summary>
        /// <param name="value">the string to attempt parsing</param>
        /// <param name="result">the output double result, containing 0 if parsing fails</param>
        /// <param name="culture">the culture to use for the separator</param>
        /// <returns></returns>
        public static bool TryGetCultureSpecificDecimalSeparator(this string value, out double result, System.Globalization.CultureInfo culture)
        {
            decimal decimalResult;
            if (value.TryGetCultureSpecificDecimalSeparator(out decimalResult, culture))
            {
                // Parses as decimal first to keep culture-aware separator handling, then converts.
                // For example, "1.234,5" under de-DE becomes 1234.5.
                result = Decimal.ToDouble(decimalResult);
                return true;
            }

            result = 0;
            return false;
        }
        
        public static string DecimalSeparator(this string value, System.Globalization.CultureInfo culture)
        {
            return culture.NumberFormat.NumberDecimalSeparator;
        }

        /// <summary>
        /// Convert a dot (.) seperated decimal string into the culture appropriate format.
        /// </summary>
        /// <param name="value">the string to attempt parsing</param>
        /// <param name="culture">the culture to use for the separator</param>
        /// <returns>A valid decminal string</returns>
        public static string TranslateDotSeperatedDecimalString(this string value, System.Globalization.CultureInfo culture)
        {
            if (!string.IsNullOrEmpty(value))
            {
                var decimalSeparator = value.DecimalSeparator(culture);
                if (decimalSeparator != ".")
                {
                    // Every '.' is replaced, so "1.5" becomes "1,5" under a comma culture. A
                    // string that already has group separators would be changed wrongly.
                    return value.Replace(".", decimalSeparator);
                }
            }

            return value;
        }

        /// <summary>
        /// Attempts to parse a decimal value from a string, using a culture-specific decimal separator
        /// </summary>
        /// <param name="value">the string to attempt parsing</param>
        /// <param name="result">the output double result, containing 0 if parsing fails</param>
        /// <param name="culture">the culture to use for the separator</param>
        /// <returns></returns>
        public static bool TryGetCultureSpecificDecimalSeparator(this string value, out decimal result, System.Globalization.CultureInfo culture)
        {
            if (!string.IsNullOrEmpty(value))
            {
                // Signs and exponents are not allowed, so "-1" or "1e3" fails to parse. Thousands
                // separators are those of the given culture.
                return decimal.TryParse(value,
                                            System.Globalization.NumberStyles.AllowDecimalPoint |
                                                System.Globalization.NumberStyles.AllowLeadingWhite |
                                                System.Globalization.NumberStyles.AllowThousands |
                                                System.Globalization.NumberStyles.AllowTrailingWhite,
                                            culture,
                                            out result);
            }

            result = default(decimal);
            return false;
        }
    }

    public static class EpochTimeExtensions
    {
        /// <summary>
        /// Seconds since the Unix epoch (a JWT "exp" claim) as a UTC time.
        /// </summary>
        public static DateTimeOffset ConvertEpochTime(this long epochSeconds)
        {
            return DateTimeOffset.FromUnixTimeSeconds(epochSeconds);
        }
    }
}

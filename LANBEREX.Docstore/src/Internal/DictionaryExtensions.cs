using System;
using System.Collections;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Internal
{
    /// <summary>
    /// Extension methods for dictionary class
    /// </summary>
    public static class DictionaryExtensions
    {
        /// <summary>
        /// Adds all keys and values of another dictionary to the dictionary object
        /// </summary>
        public static void Add(this IDictionary dictionary, IDictionary values)
        {
            // A null source or null Keys adds nothing.
            if(values?.Keys != null) 
                foreach (var key in values.Keys)
                {
                    {
                        // A null key stays paired with a null value.
                        object value = null;
                        if (key != null)
                            value = values[key];
                        // A duplicate key throws partway through, leaving the earlier keys already
                        // added.
                        dictionary.Add(key, value); //This line can throw an ArgumentException if Key already exists.
                    }
                }
        }
    }
}

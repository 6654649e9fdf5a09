/*
 * Event data with a list of string-keyed results of a DocBaseModel type and an Error property.
 */
using System;
using System.Collections.Generic;

namespace LANBEREX.Docstore.Mobile
{
    public class RepoQueryChangedEventArgs<T> : EventArgs
        where T : DocBaseModel
    {
        public Exception Error { get; set; }
        public List<KeyValuePair<String, T>> Results { get; set; }
    }
}

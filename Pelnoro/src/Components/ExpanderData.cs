/*
 * Holds a header text and the text shown beneath it when expanded; Dispose is empty, so disposing
 * an instance releases nothing.
 */
using System;
namespace Pelnoro.Components
{
    public class ExpanderData : IDisposable
    {
        public string ExpanderText { get; set; }
        public string ExpandedText { get; set; }

        public ExpanderData(string expanderText, string expandedText)
        {
            ExpanderText = expanderText;
            ExpandedText = expandedText;
        }
        public ExpanderData()
        {
        }

        #region IDisposable Support
        public void Dispose()
        {
        }
        #endregion
    }
}

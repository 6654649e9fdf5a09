/*
 * Carries four settable strings, Type, Id, QuickResponse and Source, all null until set.
 * Serializable marks instances for formatters that check that attribute.
 */
using System;

namespace LANBEREX.IDM.Mobile.Model.Cognitive
{
    [Serializable]
    public class CognitiveDrivenResponse
    {
        
        public CognitiveDrivenResponse()
        {
        }

        
        public String Type { get; set; }
        public String Id { get; set; }
        public String QuickResponse { get; set; }
        public String Source { get; set; }

    }
}

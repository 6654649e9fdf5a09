/*
 * Holds a Type and a Value string, both settable and null until assigned.
 */
using System;

namespace LANBEREX.IDM.Mobile.Model.Cognitive
{
    public class ChildEntity
    {
        public ChildEntity()
        {
        }

        public String Type { get; set; }
        public String Value { get; set; }
    }
}

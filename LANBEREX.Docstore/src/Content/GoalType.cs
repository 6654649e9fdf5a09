/*
 * Collects the string codes for kinds of goal as constants, so callers can compare against them
 * instead of repeating literals.
 */
using System;

namespace LANBEREX.Docstore.Content
{
    public class GoalType
    {
        public const String BloodGlucose = "BG-A";
        public const String Nutrition = "Nutrition-A";
        public const String Insulin = "Insulin-A";
        public const String RiskReduction = "RR-A";
        public const String ActivityA = "Activity-A";
        public const String ActivityB = "Activity-B";
    }
}

/*
 * Carries an ActionType plus lists of timestamps and LogDataTypes; these are public fields, and
 * both lists start empty rather than null.
 */
using System;
using System.Collections.Generic;

using LANBEREX.IDM.Mobile.Enums;

namespace LANBEREX.IDM.Mobile.Messages
{
    public class LogDataChangedMessage
    {
        public ActionType ActionType;
        public List<DateTimeOffset> Timestamps = new List<DateTimeOffset>();
        public List<LogDataType> DataTypes = new List<LogDataType>();
    }
}

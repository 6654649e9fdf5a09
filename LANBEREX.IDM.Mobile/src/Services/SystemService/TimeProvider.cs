using System;
using LANBEREX.Common.Mobile.Core.Services.SystemService;

namespace LANBEREX.IDM.Mobile.Services.SystemService
{
    /// <summary>
    /// The clock the services read; tests register their own ITimeProvider instead.
    /// </summary>
    public class TimeProvider : ITimeProvider
    {
        public DateTimeOffset CurrentDateTime => DateTimeOffset.Now;
    }
}

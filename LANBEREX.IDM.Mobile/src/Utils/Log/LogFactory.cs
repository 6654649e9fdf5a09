/*
 * Hands out a new LoggerAdapter for every category name; registered providers are ignored and
 * disposal does nothing.
 */
using Microsoft.Extensions.Logging;

namespace LANBEREX.IDM.Mobile.Utils.Log
{
    public class LogFactory : ILoggerFactory
    {
        public void AddProvider(ILoggerProvider provider)
        {
        }

        public ILogger CreateLogger(string categoryName)
        {
            return new LoggerAdapter();
        }

        public void Dispose()
        {

        }
    }
}

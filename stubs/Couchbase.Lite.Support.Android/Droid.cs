// Stand-in for Couchbase Lite's Android support (Couchbase.Lite.Support.Droid): the app activates it
// with its context before opening a database. Here the databases are kept in the default folder of
// DatabaseConfiguration, so there is nothing to set up from the context. Not Couchbase's code.
using System;
using Android.Content;

namespace Couchbase.Lite.Support
{
    public static class Droid
    {
        public static void Activate(Context context)
        {
            if (context == null)
            {
                throw new ArgumentNullException(nameof(context));
            }
        }
    }
}

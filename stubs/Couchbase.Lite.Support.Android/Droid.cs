// Stand-in for Couchbase Lite's Android support (Couchbase.Lite.Support.Droid): the app activates it
// with its context before opening a database, which makes the app's files folder the default folder
// of databases. Not Couchbase's code.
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
            DatabaseConfiguration.DefaultDirectory = context.FilesDir.AbsolutePath;
        }
    }
}

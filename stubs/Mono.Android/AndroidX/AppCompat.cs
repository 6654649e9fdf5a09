// Stand-in for AndroidX.AppCompat: the activity base of Forms' FormsAppCompatActivity.
using System;
using Android.Runtime;

namespace AndroidX.AppCompat.App
{
    public class AppCompatActivity : Android.App.Activity
    {
        public AppCompatActivity()
        {
        }

        protected AppCompatActivity(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }
}

// Stand-in for the Java and Android classes that the generated bindings name as parameter, return and base
// types (Java.Math, Java.Util, Java.IO, Android.Graphics.Bitmap; Java.IO.ISerializable and Android.App.Notification
// are with the app-side classes). Called members only.
using System;
using Android.Runtime;

namespace Java.Math
{
    public class BigDecimal : Java.Lang.Object
    {
    }
}

namespace Java.Util
{
    /// <summary>java.util.Date: milliseconds since 1970-01-01 UTC.</summary>
    public class Date : Java.Lang.Object
    {
        protected Date(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }

        public virtual long Time { get; set; }
    }

    public abstract class TimeZone : Java.Lang.Object
    {
    }
}

namespace Java.Util.Concurrent
{
    public class ConcurrentHashMap : Java.Lang.Object
    {
    }
}

namespace Java.IO
{
    public interface IExternalizable : ISerializable
    {
        void ReadExternal(IObjectInput objectInput);
        void WriteExternal(IObjectOutput objectOutput);
    }

    public interface IObjectInput : IJavaObject
    {
    }

    public interface IObjectOutput : IJavaObject
    {
    }
}

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
    }
}

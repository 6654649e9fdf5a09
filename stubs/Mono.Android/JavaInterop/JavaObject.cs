// Stand-in for the peer members of Mono.Android's Java.Lang.Object and Java.Lang.Throwable that generated
// bindings call or override, and the Java.Lang classes they name. A peer's handle is its Java reference;
// bindings made managed-first start with none and take the one their Java constructor returns; a Java-made
// object gets one managed peer, made on first use.
using System;
using Android.Runtime;
using Java.Interop;

namespace Java.Lang
{
    public partial class Object
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Object", typeof(Object));

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            _handle = value;
        }

        /// <summary>The managed peer of a Java reference (null for a Java null).</summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            var value = JniReferences.Get(handle, transfer);
            return value as T ?? (value == null ? null : (T)JniReferences.PeerOf(value, typeof(T)));
        }

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer)
            where T : class, IJavaObject
        {
            return GetObject<T>(handle, transfer);
        }
    }

    public partial class Throwable
    {
        static readonly JniPeerMembers _members = new XAPeerMembers("java/lang/Throwable", typeof(Throwable));

        public virtual JniPeerMembers JniPeerMembers => _members;

        protected virtual IntPtr ThresholdClass => JniPeerMembers.JniPeerType.PeerReference.Handle;

        protected virtual Type ThresholdType => JniPeerMembers.ManagedPeerType;

        protected void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            _handle = value;
        }
    }

    /// <summary>java.lang.Enum: the base of bound Java enums; a constant is one Java object.</summary>
    public abstract class Enum : Object
    {
        protected Enum(IntPtr javaReference, JniHandleOwnership transfer)
            : base(javaReference, transfer)
        {
        }
    }

    public sealed class Integer : Object
    {
    }

    public class ClassNotFoundException : Exception
    {
        public ClassNotFoundException(string message)
            : base(message)
        {
        }
    }

    public class NoSuchMethodError : Error
    {
        public NoSuchMethodError(string message)
            : base(message)
        {
        }
    }

    public class NoSuchFieldError : Error
    {
        public NoSuchFieldError(string message)
            : base(message)
        {
        }
    }
}

// Stand-in for Mono.Android's Java.Lang, Java.Lang.Reflect, Java.Interop and Android.Runtime basics:
// Java peers are plain managed objects here (no JVM); a handle is a unique number per peer.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using Android.Runtime;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>
    /// Java peers are plain managed objects numbered by an atomic counter, and Java exceptions
    /// derive from System.Exception. Class and Method reflect over the managed type, looking
    /// methods up by the capitalized Java name.
    /// </summary>
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16
    }

    /// <summary>A managed peer of a Java object.</summary>
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    /// <summary>Names the Java member a managed member binds to.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name)
        {
            Name = name;
        }

        public RegisterAttribute(string name, string signature, string connector)
            : this(name)
        {
            Signature = signature;
            Connector = connector;
        }

        public string Name { get; }
        public string Signature { get; }
        public string Connector { get; }
        public bool DoNotGenerateAcw { get; set; }
    }

    internal static class JavaHandles
    {
        static long _last;

        public static IntPtr Next() => new IntPtr(Interlocked.Increment(ref _last));
    }
}

namespace Java.Interop
{
    /// <summary>A managed peer of a Java instance (the JNI members come with the binding layer).</summary>
    public interface IJavaPeerable : IDisposable
    {
    }
}

namespace Java.Lang
{
    /// <summary>java.lang.Object: the base of every Java peer.</summary>
    public partial class Object : IJavaObject, IJavaPeerable
    {
        IntPtr _handle;

        public Object()
        {
            _handle = JavaHandles.Next();
        }

        /// <summary>
        /// The transfer argument is ignored, so no JNI reference is taken or released.
        /// </summary>
        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            _handle = handle;
        }

        public IntPtr Handle => _handle;

        public Class Class => new Class(GetType());

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    public interface ICharSequence : IEnumerable<char>
    {
        int Length();
        char CharAt(int index);
    }

    /// <summary>java.lang.String</summary>
    public sealed class String : Object, ICharSequence
    {
        readonly string _value;

        public String(string value)
        {
            _value = value ?? string.Empty;
        }

        public int Length() => _value.Length;
        public char CharAt(int index) => _value[index];
        public IEnumerator<char> GetEnumerator() => _value.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public override string ToString() => _value;

        /// <summary>java.lang.String.format for the %[0][width](d|x|X|s) conversions.</summary>
        public static string Format(string format, params object[] args)
        {
            var index = 0;
            return Regex.Replace(format, @"%(0?)(\d*)([dxXs%])", m =>
            {
                var conversion = m.Groups[3].Value;
                if (conversion == "%")
                    return "%";
                var arg = args[index++];
                var text = conversion switch
                {
                    "d" => Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture),
                    "x" or "X" => (arg is int i ? (uint)i : Convert.ToInt64(arg, CultureInfo.InvariantCulture)).ToString(conversion, CultureInfo.InvariantCulture),
                    _ => arg?.ToString() ?? "null"
                };
                var width = m.Groups[2].Value.Length > 0 ? int.Parse(m.Groups[2].Value, CultureInfo.InvariantCulture) : 0;
                // Java puts zero padding after the sign, so -42 with %05d gives -0042, but this
                // pads the front and gives 00-42. Other conversions, such as %f, stay in the text
                // unchanged.
                return m.Groups[1].Value == "0" ? text.PadLeft(width, '0') : text.PadLeft(width);
            });
        }
    }

    public sealed class Boolean : Object
    {
        readonly bool _value;

        public Boolean(bool value)
        {
            _value = value;
        }

        public bool BooleanValue() => _value;
        public override string ToString() => _value ? "true" : "false";
    }

    /// <summary>java.lang.Class over the managed peer type; methods are found by their Java name.</summary>
    public sealed class Class : Object
    {
        readonly Type _type;

        internal Class(Type type)
        {
            _type = type;
        }

        /// <summary>
        /// This is the managed full type name, not the Java class name Android would give.
        /// </summary>
        public string Name => _type.FullName;

        public Reflect.Method GetMethod(string name, params Class[] parameterTypes)
        {
            var managedName = char.ToUpperInvariant(name[0]) + name.Substring(1);
            // Parameter types are ignored; only a parameterless method with the capitalized name
            // is found.
            var method = _type.GetMethod(managedName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
                throw new NoSuchMethodException(name);
            return new Reflect.Method(method);
        }
    }

    public sealed class Thread : Object
    {
        public static void Sleep(long millis) => System.Threading.Thread.Sleep(TimeSpan.FromMilliseconds(millis));
    }

    /// <summary>java.lang.Throwable: Java exceptions are .NET exceptions, as in Xamarin.</summary>
    public partial class Throwable : System.Exception, IJavaObject, IJavaPeerable
    {
        IntPtr _handle = JavaHandles.Next();

        public Throwable()
        {
        }

        public Throwable(string message)
            : base(message)
        {
        }

        public Throwable(string message, Throwable cause)
            : base(message, cause)
        {
        }

        public Throwable(IntPtr handle, JniHandleOwnership transfer)
        {
            _handle = handle;
        }

        public IntPtr Handle => _handle;

        public virtual string LocalizedMessage => Message;

        public void Dispose()
        {
        }
    }

    public class Exception : Throwable
    {
        public Exception()
        {
        }

        public Exception(string message)
            : base(message)
        {
        }

        public Exception(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }

    public class Error : Throwable
    {
        public Error()
        {
        }

        public Error(string message)
            : base(message)
        {
        }

        public Error(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException()
        {
        }

        public RuntimeException(string message)
            : base(message)
        {
        }

        public RuntimeException(IntPtr handle, JniHandleOwnership transfer)
            : base(handle, transfer)
        {
        }
    }

    public class IndexOutOfBoundsException : RuntimeException
    {
        public IndexOutOfBoundsException(string message)
            : base(message)
        {
        }
    }

    public class NoSuchMethodException : Exception
    {
        public NoSuchMethodException(string message)
            : base(message)
        {
        }
    }
}

namespace Java.Lang.Reflect
{
    public sealed class Method : Object
    {
        readonly MethodInfo _method;

        internal Method(MethodInfo method)
        {
            _method = method;
        }

        /// <summary>
        /// The arguments are ignored and the method is called with none. A result that is not a
        /// Java.Lang.Object comes back as null.
        /// </summary>
        public Object Invoke(Object obj, params Object[] args) => _method.Invoke(obj, null) as Object;
    }
}

// Stand-in for the Android.Runtime JNI layer that generated bindings call. The JVM is the host and is not
// rebuilt: the Java objects that bindings make on their own (strings, arrays, collections, references to
// managed peers) and those of the meter SDK's stand-in (MeterSdk.cs) live in a table of references keyed by
// handle; a class looked up here by JNI name is absent (ClassNotFoundException), and no Java-implemented
// listener exists here, so no Java method id is found.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using Java.Interop;

namespace Android.Runtime
{
    /// <summary>The peer members of a binding in a Xamarin.Android app.</summary>
    public class XAPeerMembers : JniPeerMembers
    {
        public XAPeerMembers(string jniPeerTypeName, Type managedPeerType)
            : base(jniPeerTypeName, managedPeerType)
        {
        }
    }

    /// <summary>One JNI call argument (jvalue) of the JNIEnv calls.</summary>
    public struct JValue
    {
        readonly IntPtr _value;

        public JValue(IntPtr value)
        {
            _value = value;
        }

        public JValue(IJavaObject value)
        {
            _value = value == null ? IntPtr.Zero : value.Handle;
        }
    }

    /// <summary>The host's references to Java objects, by handle.</summary>
    internal static class JniReferences
    {
        static readonly ConcurrentDictionary<IntPtr, object> _references = new ConcurrentDictionary<IntPtr, object>();

        public static IntPtr Add(object value)
        {
            if (value == null)
                return IntPtr.Zero;
            var handle = JavaHandles.Next();
            _references[handle] = value;
            return handle;
        }

        public static object Get(IntPtr handle, JniHandleOwnership transfer)
        {
            if (handle == IntPtr.Zero)
                return null;
            if (!_references.TryGetValue(handle, out var value))
                throw new ArgumentException($"No Java object has the handle 0x{handle.ToInt64():x}.", nameof(handle));
            if (transfer == JniHandleOwnership.TransferLocalRef || transfer == JniHandleOwnership.TransferGlobalRef)
                Delete(handle);
            return value;
        }

        public static void Delete(IntPtr handle) => _references.TryRemove(handle, out _);

        static readonly ConditionalWeakTable<object, IJavaObject> _peers = new ConditionalWeakTable<object, IJavaObject>();

        /// <summary>The one managed peer of a Java-made object, made as Mono.Android makes it: the type asked for
        /// (its Invoker where that is abstract or an interface), given a reference of its own.</summary>
        public static IJavaObject PeerOf(object javaObject, Type type) => _peers.GetValue(javaObject, value =>
        {
            if (type.IsAbstract || type.IsInterface)
                type = type.Assembly.GetType(type.FullName + "Invoker", true);
            return (IJavaObject)Activator.CreateInstance(type, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null,
                new object[] { Add(value), JniHandleOwnership.TransferLocalRef }, null);
        });
    }

    /// <summary>JNI calls of the generated code.</summary>
    public static class JNIEnv
    {
        public static IntPtr NewString(string text) => JniReferences.Add(text);

        public static string GetString(IntPtr handle, JniHandleOwnership transfer) => (string)JniReferences.Get(handle, transfer);

        public static void DeleteLocalRef(IntPtr handle) => JniReferences.Delete(handle);

        public static IntPtr NewGlobalRef(IntPtr handle) => JniReferences.Add(JniReferences.Get(handle, JniHandleOwnership.DoNotTransfer));

        public static void DeleteGlobalRef(IntPtr handle) => JniReferences.Delete(handle);

        public static IntPtr ToLocalJniHandle(IJavaObject value) => JniReferences.Add(value);

        /// <summary>A Java array is a copy of the managed one.</summary>
        public static IntPtr NewArray<T>(T[] array) => JniReferences.Add(array?.Clone());

        public static Array GetArray(IntPtr handle, JniHandleOwnership transfer, Type elementType)
        {
            var array = (Array)JniReferences.Get(handle, transfer);
            if (array == null)
                return null;
            var result = Array.CreateInstance(elementType, array.Length);
            Array.Copy(array, result, array.Length);
            return result;
        }

        public static void CopyArray<T>(IntPtr source, T[] destination)
        {
            var array = (Array)JniReferences.Get(source, JniHandleOwnership.DoNotTransfer);
            Array.Copy(array, destination, Math.Min(array.Length, destination.Length));
        }

        public static void CopyArray<T>(T[] source, IntPtr destination)
        {
            var array = (Array)JniReferences.Get(destination, JniHandleOwnership.DoNotTransfer);
            Array.Copy(source, array, Math.Min(array.Length, source.Length));
        }

        public static IntPtr GetObjectClass(IntPtr handle) => JniReferences.Add(JniReferences.Get(handle, JniHandleOwnership.DoNotTransfer).GetType());

        public static bool IsInstanceOf(IntPtr handle, IntPtr classHandle) =>
            JniReferences.Get(classHandle, JniHandleOwnership.DoNotTransfer) is Type type && type.IsInstanceOfType(JniReferences.Get(handle, JniHandleOwnership.DoNotTransfer));

        public static string GetClassNameFromInstance(IntPtr handle) => JniReferences.Get(handle, JniHandleOwnership.DoNotTransfer)?.GetType().FullName;

        public static IntPtr StartCreateInstance(string jniClassName, string signature) =>
            throw new Java.Lang.ClassNotFoundException(jniClassName.Replace('/', '.'));

        public static void FinishCreateInstance(IntPtr handle, string signature)
        {
        }

        public static IntPtr GetMethodID(IntPtr classHandle, string name, string signature) =>
            throw new Java.Lang.NoSuchMethodError(name + signature);

        public static unsafe void CallVoidMethod(IntPtr handle, IntPtr methodId, JValue* parameters) =>
            throw new Java.Lang.NoSuchMethodError(methodId.ToString());

        public static void CallVoidMethod(IntPtr handle, IntPtr methodId) =>
            throw new Java.Lang.NoSuchMethodError(methodId.ToString());

        public static unsafe bool CallBooleanMethod(IntPtr handle, IntPtr methodId, JValue* parameters) =>
            throw new Java.Lang.NoSuchMethodError(methodId.ToString());
    }

    /// <summary>Makes the delegate that Java calls for a registered managed method.</summary>
    public static class JNINativeWrapper
    {
        public static Delegate CreateDelegate(Delegate dlg) => dlg;
    }

    /// <summary>Java classes mapped to managed types, by package.</summary>
    public static class TypeManager
    {
        /// <summary>Java never hands a Java-made object to managed code here, so no lookup is consulted.</summary>
        public static void RegisterPackages(string[] packages, Converter<string, Type>[] lookups)
        {
        }

        /// <summary>The managed name of "javaType:managedName" entries, or null.</summary>
        public static string LookupTypeMapping(string[] mappings, string javaType)
        {
            foreach (var mapping in mappings)
                if (mapping.Length > javaType.Length && mapping[javaType.Length] == ':' && mapping.StartsWith(javaType, StringComparison.Ordinal))
                    return mapping.Substring(javaType.Length + 1);
            return null;
        }
    }

    /// <summary>java.util.List: the Java list is a copy of the managed one.</summary>
    public static class JavaList<T>
    {
        public static IList<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => (IList<T>)JniReferences.Get(handle, transfer);

        public static IntPtr ToLocalJniHandle(IList<T> items) => items == null ? IntPtr.Zero : JniReferences.Add(new List<T>(items));
    }

    /// <summary>java.util.Set: the Java set is a copy of the managed collection.</summary>
    public static class JavaSet<T>
    {
        public static ICollection<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => (ICollection<T>)JniReferences.Get(handle, transfer);

        public static IntPtr ToLocalJniHandle(ICollection<T> items) => items == null ? IntPtr.Zero : JniReferences.Add(new HashSet<T>(items));
    }

    /// <summary>java.util.Collection: the Java collection is a copy of the managed one.</summary>
    public static class JavaCollection<T>
    {
        public static ICollection<T> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => (ICollection<T>)JniReferences.Get(handle, transfer);

        public static IntPtr ToLocalJniHandle(ICollection<T> items) => items == null ? IntPtr.Zero : JniReferences.Add(new List<T>(items));
    }

    /// <summary>java.util.Map: the Java map is a copy of the managed dictionary.</summary>
    public static class JavaDictionary<K, V>
    {
        public static IDictionary<K, V> FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => (IDictionary<K, V>)JniReferences.Get(handle, transfer);

        public static IntPtr ToLocalJniHandle(IDictionary<K, V> items) => items == null ? IntPtr.Zero : JniReferences.Add(new Dictionary<K, V>(items));
    }
}

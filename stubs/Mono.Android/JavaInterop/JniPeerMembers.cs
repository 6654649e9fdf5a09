// Stand-in for the Java.Interop member access that generated bindings call. The JVM is the host and is not
// rebuilt: its classes are the meter SDK's stand-in (MeterSdk.cs); any other class named through JniPeerMembers
// is not found (ClassNotFoundException), as FindClass fails on a JVM without it, and a member a held class does
// not have is missing (NoSuchMethodError). The stand-in's own Java objects are managed peers made managed-first.
using System;

namespace Java.Interop
{
    /// <summary>A JNI reference to a Java object.</summary>
    public struct JniObjectReference
    {
        public JniObjectReference(IntPtr handle)
        {
            Handle = handle;
        }

        public IntPtr Handle { get; }
    }

    /// <summary>One JNI call argument (jvalue).</summary>
    public struct JniArgumentValue
    {
        readonly long _value;

        public JniArgumentValue(IntPtr value)
        {
            _value = (long)value;
        }

        public JniArgumentValue(bool value)
        {
            _value = value ? 1 : 0;
        }

        public JniArgumentValue(int value)
        {
            _value = value;
        }

        /// <summary>The argument as a reference.</summary>
        internal IntPtr Reference => (IntPtr)_value;
    }

    /// <summary>A Java class found by its JNI name (none is found here).</summary>
    public sealed class JniType
    {
        JniType()
        {
        }

        public JniObjectReference PeerReference { get; }
    }

    /// <summary>The Java members of one bound class, found by "name.signature" ids.</summary>
    public class JniPeerMembers
    {
        public JniPeerMembers(string jniPeerTypeName, Type managedPeerType)
        {
            JniPeerTypeName = jniPeerTypeName;
            ManagedPeerType = managedPeerType;
            InstanceMethods = new JniInstanceMethods(this);
            StaticMethods = new JniStaticMethods(this);
            InstanceFields = new JniInstanceFields(this);
            StaticFields = new JniStaticFields(this);
        }

        public string JniPeerTypeName { get; }
        public Type ManagedPeerType { get; }
        public JniType JniPeerType => throw ClassNotFound();
        public JniInstanceMethods InstanceMethods { get; }
        public JniStaticMethods StaticMethods { get; }
        public JniInstanceFields InstanceFields { get; }
        public JniStaticFields StaticFields { get; }

        /// <summary>No class reference (JniPeerType) is had here.</summary>
        Exception ClassNotFound() => new Java.Lang.ClassNotFoundException(JniPeerTypeName.Replace('/', '.'));

        unsafe JniObjectReference Call(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) =>
            new JniObjectReference(MeterSdk.Call(JniPeerTypeName, encodedMember, self, parameters));

        /// <summary>The held classes have no fields.</summary>
        Exception NoField(string encodedMember)
        {
            MeterSdk.Class(JniPeerTypeName);
            return new Java.Lang.NoSuchFieldError(encodedMember);
        }

        public sealed unsafe class JniInstanceMethods
        {
            readonly JniPeerMembers _members;

            internal JniInstanceMethods(JniPeerMembers members)
            {
                _members = members;
            }

            /// <summary>Makes and constructs the Java object, as Java.Interop does for the bound class itself.</summary>
            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => _members.Call("<init>." + constructorSignature, null, parameters);
            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) { }
            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => _members.Call(encodedMember, self, parameters);
            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => _members.Call(encodedMember, self, parameters);
            public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => _members.Call(encodedMember, self, parameters).Handle != IntPtr.Zero;
            public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => (int)_members.Call(encodedMember, self, parameters).Handle;
            public void InvokeAbstractVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => _members.Call(encodedMember, self, parameters);
            public JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => _members.Call(encodedMember, self, parameters);
        }

        public sealed unsafe class JniStaticMethods
        {
            readonly JniPeerMembers _members;

            internal JniStaticMethods(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) => _members.Call(encodedMember, null, parameters);
            public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => _members.Call(encodedMember, null, parameters);
            public bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters) => _members.Call(encodedMember, null, parameters).Handle != IntPtr.Zero;
        }

        public sealed class JniInstanceFields
        {
            readonly JniPeerMembers _members;

            internal JniInstanceFields(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self) => throw _members.NoField(encodedMember);
            public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value) => throw _members.NoField(encodedMember);
        }

        public sealed class JniStaticFields
        {
            readonly JniPeerMembers _members;

            internal JniStaticFields(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference GetObjectValue(string encodedMember) => throw _members.NoField(encodedMember);
            public void SetValue(string encodedMember, JniObjectReference value) => throw _members.NoField(encodedMember);
        }
    }

    /// <summary>Joins the C# events of a binding to the one Java listener (an implementor) that raises them.</summary>
    public static class EventHelper
    {
        public static void AddEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor> creator, Action<TInterface> setListener, Action<TImplementor> add)
            where TImplementor : Java.Lang.Object, TInterface
        {
            if (implementor?.Target is not TImplementor impl)
            {
                impl = creator();
                implementor = new WeakReference(impl, true);
                setListener(impl);
            }
            add(impl);
        }

        public static void RemoveEventHandler<TInterface, TImplementor>(ref WeakReference implementor, Func<TImplementor, bool> empty, Action<TInterface> unsetListener, Action<TImplementor> remove)
            where TImplementor : Java.Lang.Object, TInterface
        {
            if (implementor?.Target is not TImplementor impl)
                return;
            remove(impl);
            if (empty(impl))
            {
                unsetListener(impl);
                implementor = null;
            }
        }
    }

    /// <summary>Names the Java type parameters of a generic member.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute(string[] typeParameters)
        {
            TypeParameters = typeParameters;
        }

        public string[] TypeParameters { get; }
    }
}

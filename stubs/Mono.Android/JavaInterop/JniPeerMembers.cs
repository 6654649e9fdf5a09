// Stand-in for the Java.Interop member access that generated bindings call. The JVM is the host and is not
// rebuilt: no Java class is found here by its JNI name (the stand-in's own Java objects are managed peers
// made managed-first, and the bound SDK's classes are absent), so every class, method and field reached
// through JniPeerMembers fails as FindClass does on a JVM without that class: with ClassNotFoundException.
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

        /// <summary>Every member is reached through its class, which the host does not hold.</summary>
        Exception ClassNotFound() => new Java.Lang.ClassNotFoundException(JniPeerTypeName.Replace('/', '.'));

        public sealed unsafe class JniInstanceMethods
        {
            readonly JniPeerMembers _members;

            internal JniInstanceMethods(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference StartCreateInstance(string constructorSignature, Type declaringType, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public void FinishCreateInstance(string constructorSignature, IJavaPeerable self, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public void InvokeVirtualVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public JniObjectReference InvokeVirtualObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public bool InvokeVirtualBooleanMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public int InvokeVirtualInt32Method(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public void InvokeAbstractVoidMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public JniObjectReference InvokeAbstractObjectMethod(string encodedMember, IJavaPeerable self, JniArgumentValue* parameters) => throw _members.ClassNotFound();
        }

        public sealed unsafe class JniStaticMethods
        {
            readonly JniPeerMembers _members;

            internal JniStaticMethods(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference InvokeObjectMethod(string encodedMember, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public void InvokeVoidMethod(string encodedMember, JniArgumentValue* parameters) => throw _members.ClassNotFound();
            public bool InvokeBooleanMethod(string encodedMember, JniArgumentValue* parameters) => throw _members.ClassNotFound();
        }

        public sealed class JniInstanceFields
        {
            readonly JniPeerMembers _members;

            internal JniInstanceFields(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference GetObjectValue(string encodedMember, IJavaPeerable self) => throw _members.ClassNotFound();
            public void SetValue(string encodedMember, IJavaPeerable self, JniObjectReference value) => throw _members.ClassNotFound();
        }

        public sealed class JniStaticFields
        {
            readonly JniPeerMembers _members;

            internal JniStaticFields(JniPeerMembers members)
            {
                _members = members;
            }

            public JniObjectReference GetObjectValue(string encodedMember) => throw _members.ClassNotFound();
            public void SetValue(string encodedMember, JniObjectReference value) => throw _members.ClassNotFound();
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

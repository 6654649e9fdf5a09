/*
 * Exposes a Java peripheral class and its two nested Java enums to managed code by forwarding each
 * property and method to the Java object through JNI. Every outbound call looks up a Java member
 * by a "name.signature" key in a shared per-class member table. Each call turns its managed
 * arguments into JNI values and turns the returned local reference back into a managed string,
 * number or wrapper. For the overridable members, static handler and callback pairs let Java call
 * back into a managed subclass's override. The abstract base can only wrap an existing Java object
 * through its concrete invoker subclass.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android
{
    /// <summary>
    /// Base class to define peripheral enrollment settings.
    ///
    /// Peripherals (connections) subclass will likely require additional information needed to complete enrollment.
    /// (e.g. Activity performing enrollment, URL's to use during Notifications). Please check individual Connection
    /// subclasses for details of additional requirements.
    ///
    /// After configuring, this Peripheral instance can then be used to initiate enrollment with the Peripheral delegate.
    /// </summary>
    [Register ("com/caldara/mobile/Peripheral", DoNotGenerateAcw=true)]
    public abstract class Peripheral : Java.Lang.Object, Java.IO.IExternalizable
    {
        /// <summary>
        /// Shared member table for the Java Peripheral class. Every constructor, property and
        /// method below looks up its Java member here by "name.signature", so these strings must
        /// match the Java declarations exactly or the lookup fails at call time.
        /// </summary>
        internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/Peripheral", typeof (Peripheral));

        /// <summary>
        /// One cached callback delegate per overridable Java method. Each starts null and is filled
        /// on first request by its Get...Handler method, so later registrations reuse the same
        /// delegate.
        /// </summary>
        static Delegate cb_getImageUrl;
        static Delegate cb_isDisabled;
        static Delegate cb_getManufacturer;
        static Delegate cb_getModel;
        static Delegate cb_getName;
        static Delegate cb_getPeripheralID;
        static Delegate cb_getPeripheralType;
        static Delegate cb_copy_Lcom_talredex_Peripheral_;
        static Delegate cb_getConnectionType;
        static Delegate cb_getType;
        static Delegate cb_readExternal_Ljava_io_ObjectInput_;
        static Delegate cb_writeExternal_Ljava_io_ObjectOutput_;

        /// <summary>
        /// Handle of the Java class reference held by the member table. Nested types and callers
        /// use it to refer to the Java class itself.
        /// </summary>
        internal static IntPtr class_ref {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        /// <summary>
        /// Returning the class's own table makes the base Java.Lang.Object machinery resolve
        /// members against this Java class.
        /// </summary>
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Together with ThresholdType, tells the base machinery which Java class and managed type
        /// this binding level stands for.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get { return _members.JniPeerType.PeerReference.Handle; }
        }

        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }

        /// <summary>
        /// Wraps a Java object that already exists. transfer states whether this wrapper takes over
        /// the passed reference or leaves it with the caller.
        /// </summary>
        protected Peripheral (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        [Register (".ctor", "()V", "")]
        public unsafe Peripheral () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // The base constructor is given a zero handle, so the Java object is created here, and
            // only if no handle has been set yet.
            const string signature = "()V";
            // A nonzero handle means a Java object is already attached, for instance when a
            // subclass constructor or the runtime set one first. Creating a second Java object
            // would orphan it.
            if (Handle != IntPtr.Zero)
                return;

            // GetType() is passed so that a managed subclass gets a Java object of its own
            // matching class, not a plain Peripheral. Start creates the object, SetHandle takes
            // ownership of its local reference, and Finish runs the Java constructor, so these
            // three steps must stay in this order.
            var created = _members.InstanceMethods.StartCreateInstance (signature, GetType (), null);
            SetHandle (created.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance (signature, this, null);
        }

        [Register (".ctor", "(Lcom/caldara/mobile/Peripheral$ConnectionType;)V", "")]
        public unsafe Peripheral (Peripheral.ConnectionType classification) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // Same three-step creation as the parameterless constructor, but the JNI signature
            // here takes one ConnectionType argument.
            const string signature = "(Lcom/caldara/mobile/Peripheral$ConnectionType;)V";
            if (Handle != IntPtr.Zero)
                return;

            JniArgumentValue* args = stackalloc JniArgumentValue [1];
            // A null classification is sent as a null Java reference, not as an error. The enum
            // wrapper's handle is passed as is, without a new reference.
            args [0] = new JniArgumentValue ((object) classification == null ? IntPtr.Zero : classification.Handle);
            var created = _members.InstanceMethods.StartCreateInstance (signature, GetType (), args);
            SetHandle (created.Handle, JniHandleOwnership.TransferLocalRef);
            _members.InstanceMethods.FinishCreateInstance (signature, this, args);
        }

        /// <summary>
        /// Named in the Register attribute on ImageUrl's getter. The runtime asks for this delegate
        /// when a managed subclass overrides the property, and the delegate is built once and then
        /// reused.
        /// </summary>
        static Delegate GetGetImageUrlHandler ()
        {
            if (cb_getImageUrl == null)
                cb_getImageUrl = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetImageUrl);
            return cb_getImageUrl;
        }

        /// <summary>
        /// Entry point for Java calling getImageUrl on a managed subclass. It recovers the managed
        /// peer without taking the caller's reference (DoNotTransfer), calls the possibly
        /// overridden property, and returns a new Java string reference.
        /// </summary>
        static IntPtr n_GetImageUrl (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (self.ImageUrl);
        }

        /// <summary>
        /// Calls the Java getter through virtual dispatch. TransferLocalRef lets GetString free the
        /// returned local reference once it has copied the text into a managed string.
        /// </summary>
        public virtual unsafe string ImageUrl {
            [Register ("getImageUrl", "()Ljava/lang/String;", "GetGetImageUrlHandler")]
            get {
                var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getImageUrl.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Same lazy create-once pattern as the image URL handler, with a delegate that returns a
        /// bool.
        /// </summary>
        static Delegate GetIsDisabledHandler ()
        {
            if (cb_isDisabled == null)
                cb_isDisabled = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsDisabled);
            return cb_isDisabled;
        }

        /// <summary>
        /// Hands Java the managed override's value. A bool maps directly to the JNI boolean, so no
        /// reference handling is needed.
        /// </summary>
        static bool n_IsDisabled (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return self.IsDisabled;
        }

        /// <summary>
        /// "()Z" is the JNI signature for a no-argument method returning boolean, and the result
        /// comes back as a plain value.
        /// </summary>
        public virtual unsafe bool IsDisabled {
            [Register ("isDisabled", "()Z", "GetIsDisabledHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualBooleanMethod ("isDisabled.()Z", this, null);
            }
        }

        /// <summary>
        /// Callback factory for getManufacturer overrides, built once and then cached.
        /// </summary>
        static Delegate GetGetManufacturerHandler ()
        {
            if (cb_getManufacturer == null)
                cb_getManufacturer = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetManufacturer);
            return cb_getManufacturer;
        }

        /// <summary>
        /// Java-to-managed bridge. Wraps this without taking ownership and returns the override's
        /// string as a new Java string.
        /// </summary>
        static IntPtr n_GetManufacturer (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (self.Manufacturer);
        }

        /// <summary>
        /// Reads the Java manufacturer string and frees the returned local reference once it has
        /// been converted.
        /// </summary>
        public virtual unsafe string Manufacturer {
            [Register ("getManufacturer", "()Ljava/lang/String;", "GetGetManufacturerHandler")]
            get {
                var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getManufacturer.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Callback factory for getModel overrides.
        /// </summary>
        static Delegate GetGetModelHandler ()
        {
            if (cb_getModel == null)
                cb_getModel = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetModel);
            return cb_getModel;
        }

        /// <summary>
        /// Returns the managed Model value to Java as a newly created Java string.
        /// </summary>
        static IntPtr n_GetModel (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (self.Model);
        }

        /// <summary>
        /// Same string getter pattern: a virtual Java call, then conversion that also frees the
        /// local reference.
        /// </summary>
        public virtual unsafe string Model {
            [Register ("getModel", "()Ljava/lang/String;", "GetGetModelHandler")]
            get {
                var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getModel.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Callback factory for getName overrides on the peripheral. This is separate from the enum
        /// Name properties further down.
        /// </summary>
        static Delegate GetGetNameHandler ()
        {
            if (cb_getName == null)
                cb_getName = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetName);
            return cb_getName;
        }

        /// <summary>
        /// Bridges Java's getName to the managed Name property of the subclass instance.
        /// </summary>
        static IntPtr n_GetName (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (self.Name);
        }

        /// <summary>
        /// Reads the peripheral's name string from Java.
        /// </summary>
        public virtual unsafe string Name {
            [Register ("getName", "()Ljava/lang/String;", "GetGetNameHandler")]
            get {
                var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getName.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Callback factory whose delegate returns an int. "()I" is the JNI no-argument,
        /// int-returning signature.
        /// </summary>
        static Delegate GetGetPeripheralIDHandler ()
        {
            if (cb_getPeripheralID == null)
                cb_getPeripheralID = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetPeripheralID);
            return cb_getPeripheralID;
        }

        /// <summary>
        /// Passes the override's ID straight back as a JNI int.
        /// </summary>
        static int n_GetPeripheralID (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return self.PeripheralID;
        }

        /// <summary>
        /// The int arrives by value from Java, so there is no reference to free.
        /// </summary>
        public virtual unsafe int PeripheralID {
            [Register ("getPeripheralID", "()I", "GetGetPeripheralIDHandler")]
            get {
                return _members.InstanceMethods.InvokeVirtualInt32Method ("getPeripheralID.()I", this, null);
            }
        }

        /// <summary>
        /// Backs PeripheralTypeString, which is Java's getPeripheralType returning a String. It is
        /// not the enum-returning GetPeripheralType, which maps to Java's getType and uses
        /// cb_getType.
        /// </summary>
        static Delegate GetGetPeripheralTypeStringHandler ()
        {
            if (cb_getPeripheralType == null)
                cb_getPeripheralType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPeripheralTypeString);
            return cb_getPeripheralType;
        }

        /// <summary>
        /// Bridges Java's getPeripheralType to the managed string property.
        /// </summary>
        static IntPtr n_GetPeripheralTypeString (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.NewString (self.PeripheralTypeString);
        }

        /// <summary>
        /// Reads the Java getPeripheralType string, as opposed to the enum value returned by
        /// GetPeripheralType().
        /// </summary>
        public virtual unsafe string PeripheralTypeString {
            [Register ("getPeripheralType", "()Ljava/lang/String;", "GetGetPeripheralTypeStringHandler")]
            get {
                var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getPeripheralType.()Ljava/lang/String;", this, null);
                return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
            }
        }

        /// <summary>
        /// Callback factory for copy overrides. Its delegate takes this and one object argument and
        /// returns nothing.
        /// </summary>
        static Delegate GetCopy_Lcom_talredex_Peripheral_Handler ()
        {
            if (cb_copy_Lcom_talredex_Peripheral_ == null)
                cb_copy_Lcom_talredex_Peripheral_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Copy_Lcom_talredex_Peripheral_);
            return cb_copy_Lcom_talredex_Peripheral_;
        }

        /// <summary>
        /// Wraps both the target and the source without taking either reference, because both
        /// belong to the Java caller. It then calls the managed Copy, so an override receives a
        /// managed Peripheral.
        /// </summary>
        static void n_Copy_Lcom_talredex_Peripheral_ (IntPtr jnienv, IntPtr native__this, IntPtr native_toCopy)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var toCopy = Java.Lang.Object.GetObject<Peripheral> (native_toCopy, JniHandleOwnership.DoNotTransfer);
            self.Copy (toCopy);
        }

        /// <summary>
        /// Protected virtual, so only subclasses call or override it. Java's copy(Peripheral) is
        /// invoked with the source's handle, and a null source is passed as a null reference.
        /// </summary>
        [Register ("copy", "(Lcom/caldara/mobile/Peripheral;)V", "GetCopy_Lcom_talredex_Peripheral_Handler")]
        protected virtual unsafe void Copy (Peripheral toCopy)
        {
            JniArgumentValue* args = stackalloc JniArgumentValue [1];
            args [0] = new JniArgumentValue ((object) toCopy == null ? IntPtr.Zero : toCopy.Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod ("copy.(Lcom/caldara/mobile/Peripheral;)V", this, args);
        }

        /// <summary>
        /// Callback factory for getConnectionType overrides.
        /// </summary>
        static Delegate GetGetConnectionTypeHandler ()
        {
            if (cb_getConnectionType == null)
                cb_getConnectionType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetConnectionType);
            return cb_getConnectionType;
        }

        /// <summary>
        /// ToLocalJniHandle gives Java a fresh local reference to the returned enum object, or a
        /// null reference if the override returns null.
        /// </summary>
        static IntPtr n_GetConnectionType (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (self.GetConnectionType ());
        }

        /// <summary>
        /// Calls Java's getConnectionType and wraps the returned enum constant, taking ownership of
        /// the local reference.
        /// </summary>
        [Register ("getConnectionType", "()Lcom/caldara/mobile/Peripheral$ConnectionType;", "GetGetConnectionTypeHandler")]
        public virtual unsafe Peripheral.ConnectionType GetConnectionType ()
        {
            var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getConnectionType.()Lcom/caldara/mobile/Peripheral$ConnectionType;", this, null);
            return Java.Lang.Object.GetObject<Peripheral.ConnectionType> (result.Handle, JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Static factory with an empty connector, so it is not overridable and has no callback.
        /// Arguments go in signature order (String, then int): for ("BT", 3), args[0] holds the new
        /// string reference and args[1] holds the int 3.
        /// </summary>
        [Register ("getPeripheralForConnectionTypeAndId", "(Ljava/lang/String;I)Lcom/caldara/mobile/Peripheral;", "")]
        public static unsafe Peripheral GetPeripheralForConnectionTypeAndId (string connectionType, int peripheralId)
        {
            // The Java string is created outside the try block, so that finally always has a
            // reference to delete, including when the call throws.
            IntPtr nativeConnectionType = JNIEnv.NewString (connectionType);
            try {
                JniArgumentValue* args = stackalloc JniArgumentValue [2];
                args [0] = new JniArgumentValue (nativeConnectionType);
                args [1] = new JniArgumentValue (peripheralId);
                var result = _members.StaticMethods.InvokeObjectMethod ("getPeripheralForConnectionTypeAndId.(Ljava/lang/String;I)Lcom/caldara/mobile/Peripheral;", args);
                // The result is wrapped as a Peripheral. What comes back depends on the Java
                // method, including a null result for no match.
                return Java.Lang.Object.GetObject<Peripheral> (result.Handle, JniHandleOwnership.TransferLocalRef);
            } finally {
                // Frees the temporary argument string on every path. The result has already taken
                // its own reference.
                JNIEnv.DeleteLocalRef (nativeConnectionType);
            }
        }

        /// <summary>
        /// Uses cb_getType because this handler serves Java's getType, not getPeripheralType.
        /// </summary>
        static Delegate GetGetPeripheralTypeHandler ()
        {
            if (cb_getType == null)
                cb_getType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetPeripheralType);
            return cb_getType;
        }

        /// <summary>
        /// Returns the override's PeripheralType enum to Java as a new local reference.
        /// </summary>
        static IntPtr n_GetPeripheralType (IntPtr jnienv, IntPtr native__this)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (self.GetPeripheralType ());
        }

        /// <summary>
        /// The managed name differs from the Java name: this is getType returning the
        /// PeripheralType enum.
        /// </summary>
        [Register ("getType", "()Lcom/caldara/mobile/Peripheral$PeripheralType;", "GetGetPeripheralTypeHandler")]
        public virtual unsafe Peripheral.PeripheralType GetPeripheralType ()
        {
            var result = _members.InstanceMethods.InvokeVirtualObjectMethod ("getType.()Lcom/caldara/mobile/Peripheral$PeripheralType;", this, null);
            return Java.Lang.Object.GetObject<Peripheral.PeripheralType> (result.Handle, JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>
        /// Callback factory for readExternal, part of the Java Externalizable contract this class
        /// implements.
        /// </summary>
        static Delegate GetReadExternal_Ljava_io_ObjectInput_Handler ()
        {
            if (cb_readExternal_Ljava_io_ObjectInput_ == null)
                cb_readExternal_Ljava_io_ObjectInput_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_ReadExternal_Ljava_io_ObjectInput_);
            return cb_readExternal_Ljava_io_ObjectInput_;
        }

        /// <summary>
        /// Wraps the Java ObjectInput as the managed interface without taking ownership, then calls
        /// the managed ReadExternal.
        /// </summary>
        static void n_ReadExternal_Ljava_io_ObjectInput_ (IntPtr jnienv, IntPtr native__this, IntPtr native_objectInput)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var objectInput = Java.Lang.Object.GetObject<Java.IO.IObjectInput> (native_objectInput, JniHandleOwnership.DoNotTransfer);
            self.ReadExternal (objectInput);
        }

        /// <summary>
        /// Forwards Java deserialisation to the Java readExternal.
        /// </summary>
        [Register ("readExternal", "(Ljava/io/ObjectInput;)V", "GetReadExternal_Ljava_io_ObjectInput_Handler")]
        public virtual unsafe void ReadExternal (Java.IO.IObjectInput objectInput)
        {
            JniArgumentValue* args = stackalloc JniArgumentValue [1];
            // The interface is cast to Java.Lang.Object to get its handle. An IObjectInput that
            // does not derive from Java.Lang.Object makes this cast throw InvalidCastException.
            // Null is sent as a null reference.
            args [0] = new JniArgumentValue (objectInput == null ? IntPtr.Zero : ((Java.Lang.Object) objectInput).Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod ("readExternal.(Ljava/io/ObjectInput;)V", this, args);
        }

        /// <summary>
        /// Callback factory for writeExternal, the other half of the Externalizable pair.
        /// </summary>
        static Delegate GetWriteExternal_Ljava_io_ObjectOutput_Handler ()
        {
            if (cb_writeExternal_Ljava_io_ObjectOutput_ == null)
                cb_writeExternal_Ljava_io_ObjectOutput_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_WriteExternal_Ljava_io_ObjectOutput_);
            return cb_writeExternal_Ljava_io_ObjectOutput_;
        }

        /// <summary>
        /// Mirror of the readExternal bridge, for the output stream.
        /// </summary>
        static void n_WriteExternal_Ljava_io_ObjectOutput_ (IntPtr jnienv, IntPtr native__this, IntPtr native_objectOutput)
        {
            var self = Java.Lang.Object.GetObject<Peripheral> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var objectOutput = Java.Lang.Object.GetObject<Java.IO.IObjectOutput> (native_objectOutput, JniHandleOwnership.DoNotTransfer);
            self.WriteExternal (objectOutput);
        }

        [Register ("writeExternal", "(Ljava/io/ObjectOutput;)V", "GetWriteExternal_Ljava_io_ObjectOutput_Handler")]
        public virtual unsafe void WriteExternal (Java.IO.IObjectOutput objectOutput)
        {
            JniArgumentValue* args = stackalloc JniArgumentValue [1];
            args [0] = new JniArgumentValue (objectOutput == null ? IntPtr.Zero : ((Java.Lang.Object) objectOutput).Handle);
            _members.InstanceMethods.InvokeVirtualVoidMethod ("writeExternal.(Ljava/io/ObjectOutput;)V", this, args);
        }

        /// <summary>
        /// Wraps the Java ConnectionType enum. Its constructor is internal, so managed code gets
        /// instances only from the static constants, ValueOf, Values or Java return values.
        /// </summary>
        [Register ("com/caldara/mobile/Peripheral$ConnectionType", DoNotGenerateAcw=true)]
        public sealed class ConnectionType : Java.Lang.Enum
        {
            /// <summary>
            /// Declared with new so that this enum's calls resolve against its own Java class and
            /// not the outer Peripheral table.
            /// </summary>
            internal static new readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/Peripheral$ConnectionType", typeof (ConnectionType));

            /// <summary>
            /// Devices connecting via Bluetooth
            /// </summary>
            [Register ("BT")]
            public static ConnectionType Bt {
                // Each read fetches the Java static field again and wraps it. The wrapper owns the
                // returned local reference.
                get {
                    var value = _members.StaticFields.GetObjectValue ("BT.Lcom/caldara/mobile/Peripheral$ConnectionType;");
                    return Java.Lang.Object.GetObject<ConnectionType> (value.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Devices enrolled on platform via Optical Character Recognition (EX-'BP')
            /// </summary>
            [Register ("OCR")]
            public static ConnectionType Ocr {
                get {
                    var value = _members.StaticFields.GetObjectValue ("OCR.Lcom/caldara/mobile/Peripheral$ConnectionType;");
                    return Java.Lang.Object.GetObject<ConnectionType> (value.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Device capturing data through SAMSUNG's S-Health
            /// </summary>
            [Register ("SHEALTH")]
            public static ConnectionType Shealth {
                get {
                    var value = _members.StaticFields.GetObjectValue ("SHEALTH.Lcom/caldara/mobile/Peripheral$ConnectionType;");
                    return Java.Lang.Object.GetObject<ConnectionType> (value.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Class reference of the nested enum, hiding the outer class_ref.
            /// </summary>
            internal static new IntPtr class_ref {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            public override JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            protected override Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// The runtime uses this to wrap an enum constant handed over from Java.
            /// </summary>
            internal ConnectionType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            /// <summary>
            /// Not virtual and has no callback, so it is a plain outbound call to Java's
            /// getLongName.
            /// </summary>
            public unsafe string LongName {
                [Register ("getLongName", "()Ljava/lang/String;", "")]
                get {
                    var result = _members.InstanceMethods.InvokeAbstractObjectMethod ("getLongName.()Ljava/lang/String;", this, null);
                    return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Distinct from Java.Lang.Enum's name(). This calls the enum's own getName method.
            /// </summary>
            public unsafe string Name {
                [Register ("getName", "()Ljava/lang/String;", "")]
                get {
                    var result = _members.InstanceMethods.InvokeAbstractObjectMethod ("getName.()Ljava/lang/String;", this, null);
                    return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Standard Java enum lookup: name must spell a constant exactly, and Java decides what
            /// happens with an unknown name.
            /// </summary>
            [Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/Peripheral$ConnectionType;", "")]
            public static unsafe ConnectionType ValueOf (string name)
            {
                // The temporary Java string is freed in finally whether or not valueOf throws.
                IntPtr nativeName = JNIEnv.NewString (name);
                try {
                    JniArgumentValue* args = stackalloc JniArgumentValue [1];
                    args [0] = new JniArgumentValue (nativeName);
                    var result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/Peripheral$ConnectionType;", args);
                    return Java.Lang.Object.GetObject<ConnectionType> (result.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    JNIEnv.DeleteLocalRef (nativeName);
                }
            }

            /// <summary>
            /// The returned Java array is converted into a managed array of wrappers. Standard Java
            /// values() lists the constants in declaration order.
            /// </summary>
            [Register ("values", "()[Lcom/caldara/mobile/Peripheral$ConnectionType;", "")]
            public static unsafe ConnectionType[] Values ()
            {
                var result = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/caldara/mobile/Peripheral$ConnectionType;", null);
                return (ConnectionType[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (ConnectionType));
            }
        }

        /// <summary>
        /// Wraps the Java PeripheralType enum. This is the type returned by GetPeripheralType().
        /// </summary>
        [Register ("com/caldara/mobile/Peripheral$PeripheralType", DoNotGenerateAcw=true)]
        public sealed class PeripheralType : Java.Lang.Enum
        {
            /// <summary>
            /// This enum's own member table, hiding the outer one, just like ConnectionType.
            /// </summary>
            internal static new readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/Peripheral$PeripheralType", typeof (PeripheralType));

            /// <summary>
            /// Each constant reads its Java static field through GetValue, keyed by
            /// "FieldName.FieldSignature".
            /// </summary>
            [Register ("BloodPressure")]
            public static PeripheralType BloodPressure {
                get { return GetValue ("BloodPressure.Lcom/caldara/mobile/Peripheral$PeripheralType;"); }
            }

            [Register ("GlucoseMeter")]
            public static PeripheralType GlucoseMeter {
                get { return GetValue ("GlucoseMeter.Lcom/caldara/mobile/Peripheral$PeripheralType;"); }
            }

            [Register ("HeartRate")]
            public static PeripheralType HeartRate {
                get { return GetValue ("HeartRate.Lcom/caldara/mobile/Peripheral$PeripheralType;"); }
            }

            [Register ("None")]
            public static PeripheralType None {
                get { return GetValue ("None.Lcom/caldara/mobile/Peripheral$PeripheralType;"); }
            }

            [Register ("PulseOximeter")]
            public static PeripheralType PulseOximeter {
                get { return GetValue ("PulseOximeter.Lcom/caldara/mobile/Peripheral$PeripheralType;"); }
            }

            [Register ("Thermometer")]
            public static PeripheralType Thermometer {
                get { return GetValue ("Thermometer.Lcom/caldara/mobile/Peripheral$PeripheralType;"); }
            }

            [Register ("WeightScale")]
            public static PeripheralType WeightScale {
                get { return GetValue ("WeightScale.Lcom/caldara/mobile/Peripheral$PeripheralType;"); }
            }

            /// <summary>
            /// Shared reader for the constants. It fetches the static field named by field and
            /// wraps the returned local reference, taking ownership.
            /// </summary>
            static PeripheralType GetValue (string field)
            {
                var value = _members.StaticFields.GetObjectValue (field);
                return Java.Lang.Object.GetObject<PeripheralType> (value.Handle, JniHandleOwnership.TransferLocalRef);
            }

            /// <summary>
            /// Class reference for the PeripheralType enum.
            /// </summary>
            internal static new IntPtr class_ref {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            public override JniPeerMembers JniPeerMembers {
                get { return _members; }
            }

            protected override IntPtr ThresholdClass {
                get { return _members.JniPeerType.PeerReference.Handle; }
            }

            protected override Type ThresholdType {
                get { return _members.ManagedPeerType; }
            }

            /// <summary>
            /// Used by the runtime to wrap PeripheralType constants that come back from Java.
            /// </summary>
            internal PeripheralType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
            {
            }

            /// <summary>
            /// Calls this enum's own getName through its member table.
            /// </summary>
            public unsafe string Name {
                [Register ("getName", "()Ljava/lang/String;", "")]
                get {
                    var result = _members.InstanceMethods.InvokeAbstractObjectMethod ("getName.()Ljava/lang/String;", this, null);
                    return JNIEnv.GetString (result.Handle, JniHandleOwnership.TransferLocalRef);
                }
            }

            /// <summary>
            /// Maps a constant's name to its wrapper via Java's valueOf, and frees the temporary
            /// string afterwards.
            /// </summary>
            [Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/Peripheral$PeripheralType;", "")]
            public static unsafe PeripheralType ValueOf (string name)
            {
                IntPtr nativeName = JNIEnv.NewString (name);
                try {
                    JniArgumentValue* args = stackalloc JniArgumentValue [1];
                    args [0] = new JniArgumentValue (nativeName);
                    var result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/Peripheral$PeripheralType;", args);
                    return Java.Lang.Object.GetObject<PeripheralType> (result.Handle, JniHandleOwnership.TransferLocalRef);
                } finally {
                    JNIEnv.DeleteLocalRef (nativeName);
                }
            }

            /// <summary>
            /// Returns every PeripheralType constant as a managed array, converted from the Java
            /// array result.
            /// </summary>
            [Register ("values", "()[Lcom/caldara/mobile/Peripheral$PeripheralType;", "")]
            public static unsafe PeripheralType[] Values ()
            {
                var result = _members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/caldara/mobile/Peripheral$PeripheralType;", null);
                return (PeripheralType[]) JNIEnv.GetArray (result.Handle, JniHandleOwnership.TransferLocalRef, typeof (PeripheralType));
            }
        }
    }

    /// <summary>
    /// Peripheral is abstract, so it cannot itself wrap a Java handle. This concrete subclass wraps
    /// Java Peripheral objects that have no more specific managed type, and adds no behaviour of
    /// its own.
    /// </summary>
    [Register ("com/caldara/mobile/Peripheral", DoNotGenerateAcw=true)]
    internal class PeripheralInvoker : Peripheral
    {
        /// <summary>
        /// Separate member table bound to the invoker's managed type, for the same Java class.
        /// </summary>
        internal static new readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/Peripheral", typeof (PeripheralInvoker));

        /// <summary>
        /// Only wraps an existing handle. There is no constructor that creates a new Java object.
        /// </summary>
        public PeripheralInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
        {
        }

        /// <summary>
        /// Makes members invoked on an invoker instance resolve through the invoker's table.
        /// </summary>
        public override JniPeerMembers JniPeerMembers {
            get { return _members; }
        }

        /// <summary>
        /// Reports the invoker's managed type, paired with the inherited Java class handle.
        /// </summary>
        protected override Type ThresholdType {
            get { return _members.ManagedPeerType; }
        }
    }
}

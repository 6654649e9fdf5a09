/*
 * Exposes a Java record class to managed code as a peer object whose six BigDecimal properties
 * (ActiveDuration, CaloriesBurned, Distance, Elevation, Floors, Steps) hold no managed state. Each
 * get or set calls the matching Java getter or setter through the shared static _members table,
 * using the method name and JNI signature as the lookup key. For each accessor there is a matching
 * static callback pair, a lazily cached delegate plus an n_ method, so Java can call back into the
 * managed virtual property. The constructors create the Java object in a fixed order:
 * StartCreateInstance, then SetHandle, then FinishCreateInstance.
 */
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using System;
using Math = Java.Math;

namespace TalreDex.Android.Record
{
    /// <summary>
    /// Binds this type to the Java class at the given JNI path. DoNotGenerateAcw tells the Android
    /// build to emit no Java wrapper class for it, so the existing Java class is used as is.
    /// </summary>
    [Register("com/caldara/mobile/record/Routine", DoNotGenerateAcw = true)]
    public class Routine : BaseRecord, Java.IO.ISerializable
    {

        /// <summary>
        /// Both accessors go straight to the Java object and keep no managed copy, so every read
        /// crosses JNI and returns a fresh wrapper.
        /// </summary>
        public virtual unsafe Math.BigDecimal ActiveDuration
        {
            // The third string names the static handler below, which the runtime looks up by name
            // when Java needs to reach this getter.
            [Register("getActiveDuration", "()Ljava/math/BigDecimal;", "GetGetActiveDurationHandler")]
            get
            {
                // The key is the Java method name, a dot, then the JNI signature: no arguments,
                // returns java.math.BigDecimal. _members uses it to look up and cache the method
                // id.
                const string __id = "getActiveDuration.()Ljava/math/BigDecimal;";
                
                // A virtual call, so an override in a Java subclass is the one that runs.
                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
                // TransferLocalRef hands the local reference returned by the call to the wrapper,
                // which then owns and releases it.
                return Java.Lang.Object.GetObject<Java.Math.BigDecimal>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            // The signature takes one BigDecimal and returns void.
            [Register("setActiveDuration", "(Ljava/math/BigDecimal;)V", "GetSetActiveDuration_Ljava_math_BigDecimal_Handler")]
            set
            {
                const string __id = "setActiveDuration.(Ljava/math/BigDecimal;)V";
                // One slot on the stack for the single argument. It is only valid for the duration
                // of this call.
                JniArgumentValue* Arguments = stackalloc JniArgumentValue[1];
                // A null value is sent as a zero handle, which Java receives as null.
                Arguments[0] = new JniArgumentValue((value == null) ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, Arguments);
                // Keeps value reachable until the Java call has returned, so its handle cannot be
                // released while Java is still reading it.
                GC.KeepAlive(value);
            }
        }

        /// <summary>
        /// Holds the callback delegate so it is built once and reused on every later request.
        /// </summary>
        static Delegate cb_getActiveDuration;
#pragma warning disable 0169
        /// <summary>
        /// Named in the getter's Register attribute. It is used when a Java subclass routes
        /// getActiveDuration into managed code.
        /// </summary>
        static Delegate GetGetActiveDurationHandler()
        {
            // Wraps n_GetActiveDuration in a delegate that Java can call. Its signature is JNIEnv
            // pointer and receiver in, object handle out.
            if (cb_getActiveDuration == null)
                cb_getActiveDuration = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetActiveDuration);
            return cb_getActiveDuration;
        }

        /// <summary>
        /// Entry point from Java. It finds the managed peer of the Java receiver and reads the
        /// virtual property, so a managed override decides the result.
        /// </summary>
        static IntPtr n_GetActiveDuration (IntPtr jnienv, IntPtr native__this)
        {
            // DoNotTransfer: the receiver reference belongs to the Java caller and must not be
            // released here.
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            // Java expects a local reference it can own, so a new one is made from the managed
            // result.
            return JNIEnv.ToLocalJniHandle (__this.ActiveDuration);
        }

        static Delegate cb_setActiveDuration_Ljava_math_BigDecimal_;
        static Delegate GetSetActiveDuration_Ljava_math_BigDecimal_Handler()
        {
            if (cb_setActiveDuration_Ljava_math_BigDecimal_ == null)
                cb_setActiveDuration_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetActiveDuration_Ljava_math_BigDecimal_);
            return cb_setActiveDuration_Ljava_math_BigDecimal_;
        }

        /// <summary>
        /// Setter entry point from Java. It wraps the incoming BigDecimal without taking ownership
        /// and assigns it through the virtual property.
        /// </summary>
        static void n_SetActiveDuration_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_activeDuration)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var activeDuration = global::Java.Lang.Object.GetObject<Java.Math.BigDecimal> (native_activeDuration, JniHandleOwnership.DoNotTransfer);
            // Going through the property means a managed override runs. The base setter calls back
            // into Java.
            __this.ActiveDuration = activeDuration;
        }

        /// <summary>
        /// Works the same way as ActiveDuration, but against the Java methods getCaloriesBurned and
        /// setCaloriesBurned.
        /// </summary>
        public virtual unsafe Math.BigDecimal CaloriesBurned
        {
            [Register("getCaloriesBurned", "()Ljava/math/BigDecimal;", "GetGetCaloriesBurnedHandler")]
            get
            {
                const string __id = "getCaloriesBurned.()Ljava/math/BigDecimal;";

                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
                // The result is wrapped as java.math.BigDecimal, which keeps the exact decimal
                // value from Java.
                return Java.Lang.Object.GetObject<Java.Math.BigDecimal>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setCaloriesBurned", "(Ljava/math/BigDecimal;)V", "GetSetCaloriesBurned_Ljava_math_BigDecimal_Handler")]
            set
            {
                const string __id = "setCaloriesBurned.(Ljava/math/BigDecimal;)V";
                JniArgumentValue* Arguments = stackalloc JniArgumentValue[1];
                Arguments[0] = new JniArgumentValue((value == null) ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, Arguments);
                GC.KeepAlive(value);
            }
        }

        /// <summary>
        /// Cache for the getCaloriesBurned callback delegate, filled on first request.
        /// </summary>
        static Delegate cb_getCaloriesBurned;
#pragma warning disable 0169
        static Delegate GetGetCaloriesBurnedHandler()
        {
            if (cb_getCaloriesBurned == null)
                cb_getCaloriesBurned = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetCaloriesBurned);
            return cb_getCaloriesBurned;
        }

        static IntPtr n_GetCaloriesBurned (IntPtr jnienv, IntPtr native__this)
        {
            // Resolves the peer for the Java receiver without taking over its reference.
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.CaloriesBurned);
        }

        static Delegate cb_setCaloriesBurned_Ljava_math_BigDecimal_;
        static Delegate GetSetCaloriesBurned_Ljava_math_BigDecimal_Handler()
        {
            if (cb_setCaloriesBurned_Ljava_math_BigDecimal_ == null)
                cb_setCaloriesBurned_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetCaloriesBurned_Ljava_math_BigDecimal_);
            return cb_setCaloriesBurned_Ljava_math_BigDecimal_;
        }

        /// <summary>
        /// The value reference comes from Java and stays owned there, hence DoNotTransfer.
        /// </summary>
        static void n_SetCaloriesBurned_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_caloriesBurned)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var caloriesBurned = global::Java.Lang.Object.GetObject<Java.Math.BigDecimal> (native_caloriesBurned, JniHandleOwnership.DoNotTransfer);
            __this.CaloriesBurned = caloriesBurned;
        }

        /// <summary>
        /// Same get/set forwarding pattern, bound to getDistance and setDistance.
        /// </summary>
        public virtual unsafe Math.BigDecimal Distance
        {
            [Register("getDistance", "()Ljava/math/BigDecimal;", "GetGetDistanceHandler")]
            get
            {
                const string __id = "getDistance.()Ljava/math/BigDecimal;";

                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
                return Java.Lang.Object.GetObject<Java.Math.BigDecimal>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setDistance", "(Ljava/math/BigDecimal;)V", "GetSetDistance_Ljava_math_BigDecimal_Handler")]
            set
            {
                const string __id = "setDistance.(Ljava/math/BigDecimal;)V";
                JniArgumentValue* Arguments = stackalloc JniArgumentValue[1];
                Arguments[0] = new JniArgumentValue((value == null) ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, Arguments);
                // Pins the argument wrapper until after the Java call returns.
                GC.KeepAlive(value);
            }
        }

        static Delegate cb_getDistance;
#pragma warning disable 0169
        /// <summary>
        /// Connector for getDistance, returning the one cached delegate.
        /// </summary>
        static Delegate GetGetDistanceHandler()
        {
            if (cb_getDistance == null)
                cb_getDistance = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetDistance);
            return cb_getDistance;
        }

        static IntPtr n_GetDistance (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.Distance);
        }

        static Delegate cb_setDistance_Ljava_math_BigDecimal_;
        static Delegate GetSetDistance_Ljava_math_BigDecimal_Handler()
        {
            if (cb_setDistance_Ljava_math_BigDecimal_ == null)
                cb_setDistance_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetDistance_Ljava_math_BigDecimal_);
            return cb_setDistance_Ljava_math_BigDecimal_;
        }

        /// <summary>
        /// Maps a Java call to setDistance onto the managed Distance setter.
        /// </summary>
        static void n_SetDistance_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_distance)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var distance = global::Java.Lang.Object.GetObject<Java.Math.BigDecimal> (native_distance, JniHandleOwnership.DoNotTransfer);
            __this.Distance = distance;
        }

        /// <summary>
        /// Same get/set forwarding pattern, bound to getElevation and setElevation.
        /// </summary>
        public virtual unsafe Math.BigDecimal Elevation
        {
            [Register("getElevation", "()Ljava/math/BigDecimal;", "GetGetElevationHandler")]
            get
            {
                const string __id = "getElevation.()Ljava/math/BigDecimal;";

                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
                return Java.Lang.Object.GetObject<Java.Math.BigDecimal>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setElevation", "(Ljava/math/BigDecimal;)V", "GetSetElevation_Ljava_math_BigDecimal_Handler")]
            set
            {
                const string __id = "setElevation.(Ljava/math/BigDecimal;)V";
                JniArgumentValue* Arguments = stackalloc JniArgumentValue[1];
                Arguments[0] = new JniArgumentValue((value == null) ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, Arguments);
                GC.KeepAlive(value);
            }
        }

        static Delegate cb_getElevation;
#pragma warning disable 0169
        /// <summary>
        /// Connector for getElevation. The delegate is created on first use only.
        /// </summary>
        static Delegate GetGetElevationHandler()
        {
            if (cb_getElevation == null)
                cb_getElevation = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetElevation);
            return cb_getElevation;
        }

        static IntPtr n_GetElevation (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.Elevation);
        }

        static Delegate cb_setElevation_Ljava_math_BigDecimal_;
        static Delegate GetSetElevation_Ljava_math_BigDecimal_Handler()
        {
            if (cb_setElevation_Ljava_math_BigDecimal_ == null)
                cb_setElevation_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetElevation_Ljava_math_BigDecimal_);
            return cb_setElevation_Ljava_math_BigDecimal_;
        }

        /// <summary>
        /// Maps a Java call to setElevation onto the managed Elevation setter.
        /// </summary>
        static void n_SetElevation_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_elevation)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var elevation = global::Java.Lang.Object.GetObject<Java.Math.BigDecimal> (native_elevation, JniHandleOwnership.DoNotTransfer);
            __this.Elevation = elevation;
        }

        /// <summary>
        /// Same get/set forwarding pattern, bound to getFloors and setFloors, still typed as
        /// BigDecimal.
        /// </summary>
        public virtual unsafe Math.BigDecimal Floors
        {
            [Register("getFloors", "()Ljava/math/BigDecimal;", "GetGetFloorsHandler")]
            get
            {
                const string __id = "getFloors.()Ljava/math/BigDecimal;";

                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
                return Java.Lang.Object.GetObject<Java.Math.BigDecimal>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setFloors", "(Ljava/math/BigDecimal;)V", "GetSetFloors_Ljava_math_BigDecimal_Handler")]
            set
            {
                const string __id = "setFloors.(Ljava/math/BigDecimal;)V";
                JniArgumentValue* Arguments = stackalloc JniArgumentValue[1];
                Arguments[0] = new JniArgumentValue((value == null) ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, Arguments);
                GC.KeepAlive(value);
            }
        }

        static Delegate cb_getFloors;
#pragma warning disable 0169
        /// <summary>
        /// Connector for getFloors, cached in cb_getFloors.
        /// </summary>
        static Delegate GetGetFloorsHandler()
        {
            if (cb_getFloors == null)
                cb_getFloors = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetFloors);
            return cb_getFloors;
        }

        static IntPtr n_GetFloors (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.Floors);
        }

        static Delegate cb_setFloors_Ljava_math_BigDecimal_;
        static Delegate GetSetFloors_Ljava_math_BigDecimal_Handler()
        {
            if (cb_setFloors_Ljava_math_BigDecimal_ == null)
                cb_setFloors_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetFloors_Ljava_math_BigDecimal_);
            return cb_setFloors_Ljava_math_BigDecimal_;
        }

        /// <summary>
        /// Maps a Java call to setFloors onto the managed Floors setter.
        /// </summary>
        static void n_SetFloors_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_floors)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var floors = global::Java.Lang.Object.GetObject<Java.Math.BigDecimal> (native_floors, JniHandleOwnership.DoNotTransfer);
            __this.Floors = floors;
        }

        /// <summary>
        /// Same get/set forwarding pattern, bound to getSteps and setSteps. Steps is also a
        /// BigDecimal here, not an integer.
        /// </summary>
        public virtual unsafe Math.BigDecimal Steps
        {
            [Register("getSteps", "()Ljava/math/BigDecimal;", "GetGetStepsHandler")]
            get
            {
                const string __id = "getSteps.()Ljava/math/BigDecimal;";

                var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod(__id, this, null);
                return Java.Lang.Object.GetObject<Java.Math.BigDecimal>(__rm.Handle, JniHandleOwnership.TransferLocalRef);
            }
            [Register("setSteps", "(Ljava/math/BigDecimal;)V", "GetSetSteps_Ljava_math_BigDecimal_Handler")]
            set
            {
                const string __id = "setSteps.(Ljava/math/BigDecimal;)V";
                JniArgumentValue* Arguments = stackalloc JniArgumentValue[1];
                Arguments[0] = new JniArgumentValue((value == null) ? IntPtr.Zero : ((Java.Lang.Object)value).Handle);
                _members.InstanceMethods.InvokeVirtualVoidMethod(__id, this, Arguments);
                GC.KeepAlive(value);
            }
        }

        static Delegate cb_getSteps;
#pragma warning disable 0169
        /// <summary>
        /// Connector for getSteps, cached in cb_getSteps.
        /// </summary>
        static Delegate GetGetStepsHandler()
        {
            if (cb_getSteps == null)
                cb_getSteps = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetSteps);
            return cb_getSteps;
        }

        static IntPtr n_GetSteps (IntPtr jnienv, IntPtr native__this)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            return JNIEnv.ToLocalJniHandle (__this.Steps);
        }

        static Delegate cb_setSteps_Ljava_math_BigDecimal_;
        static Delegate GetSetSteps_Ljava_math_BigDecimal_Handler()
        {
            if (cb_setSteps_Ljava_math_BigDecimal_ == null)
                cb_setSteps_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetSteps_Ljava_math_BigDecimal_);
            return cb_setSteps_Ljava_math_BigDecimal_;
        }

        /// <summary>
        /// Maps a Java call to setSteps onto the managed Steps setter.
        /// </summary>
        static void n_SetSteps_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_steps)
        {
            var __this = global::Java.Lang.Object.GetObject<TalreDex.Android.Record.Routine> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
            var steps = global::Java.Lang.Object.GetObject<Java.Math.BigDecimal> (native_steps, JniHandleOwnership.DoNotTransfer);
            __this.Steps = steps;
        }

        /// <summary>
        /// Returns the JNI class reference held by _members. It hides the base class's member of
        /// the same name so this type reports its own Java class.
        /// </summary>
        internal static new IntPtr class_ref {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }
        /// <summary>
        /// The one static member table for this class, keyed by its Java class path and managed
        /// type. All properties and constructors look up and cache their method ids through it.
        /// </summary>
        internal static readonly JniPeerMembers _members =  new XAPeerMembers ("com/caldara/mobile/record/Routine", typeof (Routine));

        /// <summary>
        /// Makes base-class calls use this class's table rather than the base's.
        /// </summary>
        public override JniPeerMembers JniPeerMembers {
            get {
                return _members;
            }
        }

        /// <summary>
        /// Reports this class's Java class handle to the base class.
        /// </summary>
        protected override IntPtr ThresholdClass {
            get {
                return _members.JniPeerType.PeerReference.Handle;
            }
        }

        /// <summary>
        /// Reports the managed type paired with that Java class.
        /// </summary>
        protected override Type ThresholdType {
            get {
                return _members.ManagedPeerType;
            }
        }

        /// <summary>
        /// Wraps an existing Java object rather than creating one. transfer says whether the
        /// wrapper takes over the given reference.
        /// </summary>
        protected Routine (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
        {
        }

        /// <summary>
        /// Creates a new Java object through its no-argument constructor. The base is given a zero
        /// handle, so no Java object exists until the steps below run.
        /// </summary>
        [Register (".ctor", "()V", "")]
        public unsafe Routine () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            // If a Java object is already attached at this point, it is kept and no second one is
            // created.
            if (Handle != IntPtr.Zero)
                return;

            try {

                // Passes GetType() so that, for a managed subclass, the object is created for that
                // subclass's Java class.
                var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
                // The handle must be set before FinishCreateInstance runs the Java constructor, so
                // that calls back into managed code during construction find this peer.
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                _members.InstanceMethods.FinishCreateInstance ("()V", this, null);
            } finally {
            }
        }

        /// <summary>
        /// Creates the Java object through its one-argument constructor that takes a Peripheral. It
        /// follows the same create, set-handle, finish order as the default constructor.
        /// </summary>
        [Register (".ctor", "(Lcom/caldara/mobile/Peripheral;)V", "") ]
        public unsafe Routine (Peripheral peripheral) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
        {
            if (Handle != IntPtr.Zero)
                return;

            try {
                JniArgumentValue* __args = stackalloc JniArgumentValue [1];
                // A null peripheral is passed to Java as a null reference.
                __args [0] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
                var __r = _members.InstanceMethods.StartCreateInstance ("(Lcom/caldara/mobile/Peripheral;)V", GetType (), __args);
                SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
                // The same argument array is used again here, because the Java constructor runs in
                // this step.
                _members.InstanceMethods.FinishCreateInstance ("(Lcom/caldara/mobile/Peripheral;)V", this, __args);
            } finally {
                // In the finally block, so peripheral stays reachable through both JNI calls even
                // if one of them throws.
                global::System.GC.KeepAlive (peripheral);
            }
        }

    }
}

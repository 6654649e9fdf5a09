/*
 * Binds a Java class derived from BaseRecord so managed code can read and write six BigDecimal
 * values (Awake, Deep, Light, Rem, TimesWoken, TotalSleep) and create instances with or without a
 * Peripheral. Each getter or setter calls the matching Java accessor through Sleep's member table,
 * looked up by name plus JNI signature. The Get…Handler methods, cb_ fields and n_ callbacks carry
 * calls the other way: from Java into a managed subclass that overrides a property. The nested
 * Stage type exposes four Java enum constants and the enum's valueOf and values methods.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.Record
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Sleep']"
	[global::Android.Runtime.Register("com/caldara/mobile/record/Sleep", DoNotGenerateAcw=true)]
	public partial class Sleep : global::TalreDex.Android.Record.BaseRecord, global::Java.IO.ISerializable {
		/// <summary>
		/// Cached callback delegate for Java's getAwake. It is built on first request by
		/// GetGetAwakeHandler and reused afterwards; the other cb_get fields follow the same
		/// pattern.
		/// </summary>
		static Delegate cb_getAwake;
#pragma warning disable 1591
		/// <summary>
		/// Nothing is stored on the managed side, so every read and write crosses JNI and reflects
		/// whatever the Java object currently holds, null included.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal Awake
		{
			// The third argument names the static method the runtime calls for the callback
			// delegate when a managed subclass overrides this getter.
			[global::Android.Runtime.Register("getAwake", "()Ljava/math/BigDecimal;", "GetGetAwakeHandler")]
			get
			{
				const string __id = "getAwake.()Ljava/math/BigDecimal;";

				// Calls getAwake on this object's Java instance, resolved by name and signature
				// through Sleep's table.
				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// TransferLocalRef hands the returned local reference to the wrapper, which
				// releases it; a Java null comes back as a managed null.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register("setAwake", "(Ljava/math/BigDecimal;)V", "GetSetAwake_Ljava_math_BigDecimal_Handler")]
			set
			{
				const string __id = "setAwake.(Ljava/math/BigDecimal;)V";
				// One stack-allocated argument slot, so the setter allocates nothing on the heap
				// per call.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null value is sent as a zero handle, which the Java setter receives as null.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps value reachable until the Java call returns, so collection cannot release
				// its handle while Java is still using it.
				GC.KeepAlive (value);
			}
		}

		static Delegate cb_getDeep;
		/// <summary>
		/// Same round trip as Awake, against getDeep and setDeep.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal Deep
		{
			[global::Android.Runtime.Register("getDeep", "()Ljava/math/BigDecimal;", "GetGetDeepHandler")]
			get
			{
				const string __id = "getDeep.()Ljava/math/BigDecimal;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register("setDeep", "(Ljava/math/BigDecimal;)V", "GetSetDeep_Ljava_math_BigDecimal_Handler")]
			set
			{
				const string __id = "setDeep.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				GC.KeepAlive (value);
			}
		}

		static Delegate cb_getLight;
		/// <summary>
		/// Same round trip as Awake, against getLight and setLight.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal Light
		{
			[global::Android.Runtime.Register("getLight", "()Ljava/math/BigDecimal;", "GetGetLightHandler")]
			get
			{
				const string __id = "getLight.()Ljava/math/BigDecimal;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register("setLight", "(Ljava/math/BigDecimal;)V", "GetSetLight_Ljava_math_BigDecimal_Handler")]
			set
			{
				const string __id = "setLight.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				GC.KeepAlive (value);
			}
		}

		static Delegate cb_getRem;
		/// <summary>
		/// Same round trip as Awake, against getRem and setRem.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal Rem
		{
			[global::Android.Runtime.Register("getRem", "()Ljava/math/BigDecimal;", "GetGetRemHandler")]
			get
			{
				const string __id = "getRem.()Ljava/math/BigDecimal;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register("setRem", "(Ljava/math/BigDecimal;)V", "GetSetRem_Ljava_math_BigDecimal_Handler")]
			set
			{
				const string __id = "setRem.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				GC.KeepAlive (value);
			}
		}

		static Delegate cb_getTimesWoken;
		/// <summary>
		/// Same round trip as Awake, against getTimesWoken and setTimesWoken; it is still a
		/// BigDecimal, not an integer.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal TimesWoken
		{
			[global::Android.Runtime.Register("getTimesWoken", "()Ljava/math/BigDecimal;", "GetGetTimesWokenHandler")]
			get
			{
				const string __id = "getTimesWoken.()Ljava/math/BigDecimal;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register("setTimesWoken", "(Ljava/math/BigDecimal;)V", "GetSetTimesWoken_Ljava_math_BigDecimal_Handler")]
			set
			{
				const string __id = "setTimesWoken.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				GC.KeepAlive (value);
			}
		}

		static Delegate cb_getTotalSleep;
		/// <summary>
		/// Same round trip as Awake, against getTotalSleep and setTotalSleep; its value is read
		/// from Java, not computed from the other five here.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal TotalSleep
		{
			[global::Android.Runtime.Register("getTotalSleep", "()Ljava/math/BigDecimal;", "GetGetTotalSleepHandler")]
			get
			{
				const string __id = "getTotalSleep.()Ljava/math/BigDecimal;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register("setTotalSleep", "(Ljava/math/BigDecimal;)V", "GetSetTotalSleep_Ljava_math_BigDecimal_Handler")]
			set
			{
				const string __id = "setTotalSleep.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				GC.KeepAlive (value);
			}
		}
#pragma warning restore 1591
		/// <summary>
		/// Uses new to hide BaseRecord's table, because the accessor ids above must resolve against
		/// Sleep's Java class rather than the base class.
		/// </summary>
		internal static new readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Sleep", typeof (Sleep));

		/// <summary>
		/// JNI class reference for Sleep, taken from this class's own table.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Lets base-class code reach Sleep's member table instead of BaseRecord's.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Reports Sleep's Java class to the base runtime machinery, paired with ThresholdType
		/// below.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Sleep); }
		}

		/// <summary>
		/// Used by the runtime to wrap an existing Java Sleep without creating one; transfer
		/// decides who releases javaReference.
		/// </summary>
		protected Sleep (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		/// <summary>
		/// Cached setter callback delegate, filled by GetSetAwake_Ljava_math_BigDecimal_Handler;
		/// the five fields below do the same for their setters.
		/// </summary>
		static Delegate cb_setAwake_Ljava_math_BigDecimal_;

		static Delegate cb_setDeep_Ljava_math_BigDecimal_;

		static Delegate cb_setLight_Ljava_math_BigDecimal_;

		static Delegate cb_setRem_Ljava_math_BigDecimal_;

		static Delegate cb_setTimesWoken_Ljava_math_BigDecimal_;

		static Delegate cb_setTotalSleep_Ljava_math_BigDecimal_;

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Sleep']/constructor[@name='Sleep' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Sleep () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base is given a zero handle, so no Java object exists yet; it is built below in
			// two steps.
			const string __id = "()V";

			// If a handle is already set, a Java object already backs this peer, so construction
			// stops here.
			if (Handle != IntPtr.Zero)
				return;

			// Creation starts for GetType(), so a managed subclass gets an instance of its own
			// Java type rather than plain Sleep.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), null);
			// The handle is bound before FinishCreateInstance runs the Java constructor. That way,
			// any overridden accessor the constructor calls can find this peer.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Sleep']/constructor[@name='Sleep' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.Peripheral']]"
		[Register (".ctor", "(Lcom/caldara/mobile/Peripheral;)V", "")]
		public unsafe Sleep (Peripheral peripheral) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same two-step creation as the parameterless constructor, with the peripheral as the
			// single Java argument.
			const string __id = "(Lcom/caldara/mobile/Peripheral;)V";

			if (Handle != IntPtr.Zero)
				return;

			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null peripheral is passed on to the Java constructor as null.
			__args [0] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			// The same argument array goes to both steps, since the constructor is matched by this
			// signature and run with these arguments.
			_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			// Keeps peripheral alive until both JNI steps are finished with its handle.
			global::System.GC.KeepAlive (peripheral);
		}

		/// <summary>
		/// Returns the delegate Java's getAwake uses to reach a managed override. It is created on
		/// the first call and cached, so later registrations reuse the one instance.
		/// </summary>
		static Delegate GetGetAwakeHandler ()
		{
			if (cb_getAwake == null)
				cb_getAwake = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAwake);
			return cb_getAwake;
		}

		/// <summary>
		/// Runs when Java calls getAwake on an object backed by a managed subclass. The peer is
		/// looked up with DoNotTransfer because the reference belongs to the caller, and the
		/// virtual property read lets an override answer.
		/// </summary>
		static IntPtr n_GetAwake (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns a new local reference for JNI to hand back to the Java caller; a null
			// property becomes Java null.
			return JNIEnv.ToLocalJniHandle (__this.Awake);
		}

		/// <summary>
		/// Java-to-managed entry for setAwake. Both references are borrowed from the caller and not
		/// released here, and the assignment goes through the virtual setter.
		/// </summary>
		static void n_SetAwake_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_awake)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal awake = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_awake, JniHandleOwnership.DoNotTransfer);
			__this.Awake = awake;
		}

		/// <summary>
		/// Lazily builds the setter callback. JNINativeWrapper wraps it so that a managed exception
		/// is passed back to Java rather than crossing the native boundary unhandled.
		/// </summary>
		static Delegate GetSetAwake_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setAwake_Ljava_math_BigDecimal_ == null)
				cb_setAwake_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetAwake_Ljava_math_BigDecimal_);
			return cb_setAwake_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// The Deep handler, getter callback, setter callback and setter handler below mirror the
		/// Awake ones; only names and signatures differ.
		/// </summary>
		static Delegate GetGetDeepHandler ()
		{
			if (cb_getDeep == null)
				cb_getDeep = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDeep);
			return cb_getDeep;
		}

		static IntPtr n_GetDeep (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Deep);
		}

		static void n_SetDeep_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_deep)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal deep = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_deep, JniHandleOwnership.DoNotTransfer);
			__this.Deep = deep;
		}

		static Delegate GetSetDeep_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setDeep_Ljava_math_BigDecimal_ == null)
				cb_setDeep_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDeep_Ljava_math_BigDecimal_);
			return cb_setDeep_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Light's four callback members mirror Awake's, against getLight and setLight.
		/// </summary>
		static Delegate GetGetLightHandler ()
		{
			if (cb_getLight == null)
				cb_getLight = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLight);
			return cb_getLight;
		}

		static IntPtr n_GetLight (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Light);
		}

		static void n_SetLight_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_light)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal light = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_light, JniHandleOwnership.DoNotTransfer);
			__this.Light = light;
		}

		static Delegate GetSetLight_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setLight_Ljava_math_BigDecimal_ == null)
				cb_setLight_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetLight_Ljava_math_BigDecimal_);
			return cb_setLight_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Rem's four callback members mirror Awake's, against getRem and setRem.
		/// </summary>
		static Delegate GetGetRemHandler ()
		{
			if (cb_getRem == null)
				cb_getRem = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRem);
			return cb_getRem;
		}

		static IntPtr n_GetRem (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Rem);
		}

		static void n_SetRem_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_rem)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal rem = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_rem, JniHandleOwnership.DoNotTransfer);
			__this.Rem = rem;
		}

		static Delegate GetSetRem_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setRem_Ljava_math_BigDecimal_ == null)
				cb_setRem_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRem_Ljava_math_BigDecimal_);
			return cb_setRem_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// TimesWoken's four callback members mirror Awake's, against getTimesWoken and
		/// setTimesWoken.
		/// </summary>
		static Delegate GetGetTimesWokenHandler ()
		{
			if (cb_getTimesWoken == null)
				cb_getTimesWoken = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTimesWoken);
			return cb_getTimesWoken;
		}

		static IntPtr n_GetTimesWoken (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.TimesWoken);
		}

		static void n_SetTimesWoken_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_timesWoken)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal timesWoken = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_timesWoken, JniHandleOwnership.DoNotTransfer);
			__this.TimesWoken = timesWoken;
		}

		static Delegate GetSetTimesWoken_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setTimesWoken_Ljava_math_BigDecimal_ == null)
				cb_setTimesWoken_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetTimesWoken_Ljava_math_BigDecimal_);
			return cb_setTimesWoken_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// TotalSleep's four callback members mirror Awake's, against getTotalSleep and
		/// setTotalSleep.
		/// </summary>
		static Delegate GetGetTotalSleepHandler ()
		{
			if (cb_getTotalSleep == null)
				cb_getTotalSleep = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTotalSleep);
			return cb_getTotalSleep;
		}

		static IntPtr n_GetTotalSleep (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.TotalSleep);
		}

		static void n_SetTotalSleep_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_totalSleep)
		{
			global::TalreDex.Android.Record.Sleep __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal totalSleep = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_totalSleep, JniHandleOwnership.DoNotTransfer);
			__this.TotalSleep = totalSleep;
		}

		static Delegate GetSetTotalSleep_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setTotalSleep_Ljava_math_BigDecimal_ == null)
				cb_setTotalSleep_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetTotalSleep_Ljava_math_BigDecimal_);
			return cb_setTotalSleep_Ljava_math_BigDecimal_;
		}

		[Register ("com/caldara/mobile/record/Sleep$Stage", DoNotGenerateAcw=true)]
		public sealed partial class Stage : global::Java.Lang.Enum {
			/// <summary>
			/// Each constant is read from the Java static field on every access; no managed copy is
			/// kept here.
			/// </summary>
			[Register ("AWAKE")]
			public static global::TalreDex.Android.Record.Sleep.Stage Awake {
				get {
					const string __id = "AWAKE.Lcom/caldara/mobile/record/Sleep$Stage;";

					// Static field read by name and type signature through Stage's own table, not
					// Sleep's.
					var __rm = _members.StaticFields.GetObjectValue (__id);
					// TransferLocalRef releases the local reference once the wrapper holds it.
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep.Stage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Same static field read as Awake, for DEEP.
			/// </summary>
			[Register ("DEEP")]
			public static global::TalreDex.Android.Record.Sleep.Stage Deep {
				get {
					const string __id = "DEEP.Lcom/caldara/mobile/record/Sleep$Stage;";

					var __rm = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep.Stage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Same static field read as Awake, for LIGHT.
			/// </summary>
			[Register ("LIGHT")]
			public static global::TalreDex.Android.Record.Sleep.Stage Light {
				get {
					const string __id = "LIGHT.Lcom/caldara/mobile/record/Sleep$Stage;";

					var __rm = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep.Stage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Same static field read as Awake, for REM.
			/// </summary>
			[Register ("REM")]
			public static global::TalreDex.Android.Record.Sleep.Stage Rem {
				get {
					const string __id = "REM.Lcom/caldara/mobile/record/Sleep$Stage;";

					var __rm = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep.Stage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Stage's own member table, keyed by the nested class's JNI name with the $ separator.
			/// </summary>
			internal static readonly global::Java.Interop.JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Sleep$Stage", typeof (Stage));

			internal static IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Stage); }
			}

			/// <summary>
			/// Internal, so Stage peers come only from wrapping existing Java constants; Java enums
			/// cannot be constructed from outside.
			/// </summary>
			internal Stage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

#pragma warning disable 1591
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Sleep$Stage;", "")]
			public static unsafe global::TalreDex.Android.Record.Sleep.Stage ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Sleep$Stage;";
				// NewString creates a local Java string reference; the finally block frees it
				// whether or not valueOf throws.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					// Java's valueOf matches names exactly: ValueOf("DEEP") yields the DEEP
					// constant, while ValueOf("deep") throws IllegalArgumentException, which
					// surfaces in managed code as a Java exception.
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Sleep.Stage> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			[Register ("values", "()[Lcom/caldara/mobile/record/Sleep$Stage;", "")]
			public static unsafe global::TalreDex.Android.Record.Sleep.Stage[] Values ()
			{
				const string __id = "values.()[Lcom/caldara/mobile/record/Sleep$Stage;";
				// values() returns a fresh Java array on each call, so changing the result cannot
				// affect the enum.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				// GetArray converts the Java array to a managed Stage[] with one wrapper per
				// constant, and takes over the array's local reference.
				return (global::TalreDex.Android.Record.Sleep.Stage[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.Sleep.Stage));
			}
#pragma warning restore 1591
		}
	}
}

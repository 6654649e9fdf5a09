/*
 * Makes a Java record object usable from C#: each BigDecimal property or method here forwards to a
 * getter or setter on the Java object through JNI, and the nested Event, MealRelationship and
 * OutOfRange types wrap Java enums whose constants are read as static fields. Calls from C# go
 * through _members, which looks up each Java method by a "name.signature" key and invokes it on
 * the object that Handle refers to. Calls from Java to a managed subclass go the other way: the
 * handler named in each Register attribute supplies a delegate to an n_ method, which finds the
 * managed peer and calls the C# virtual member, so an override takes effect. Arguments cross as
 * raw handles, so each one is kept alive until its call returns, and each returned local reference
 * is given to GetObject to own and release.
 */
using System;
using Android.Runtime;
using Java.Interop;
using Java.IO;
using Java.Lang;
using Java.Math;

namespace TalreDex.Android.Record
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']"
	[global::Android.Runtime.Register("com/caldara/mobile/record/Diabetes", DoNotGenerateAcw=true)]
	public class Diabetes : global::TalreDex.Android.Record.BaseRecord, global::Java.IO.ISerializable
	{
		/// <summary>
		/// Shared lookup table for the Java class. It resolves the class once and caches method and
		/// field IDs under the "name.signature" strings used below, so each JNI lookup is paid only
		/// on first use. Its declaring type is what the virtual invokes compare an instance
		/// against.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Diabetes", typeof (Diabetes));

		/// <summary>
		/// Raw JNI class handle of this Java class. `new` hides the base record's class_ref, so
		/// code that names Diabetes.class_ref gets this class and not the parent's.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returns this class's table instead of the base record's, so inherited code that invokes
		/// through JniPeerMembers resolves members against this Java class.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get {
				return _members;
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType name the Java class and managed type this binding
		/// covers. The runtime compares an instance's type with them to tell a plain Diabetes from
		/// a managed subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists, for example when GetObject builds a peer for a
		/// reference returned from Java. TransferLocalRef makes the wrapper take over the passed
		/// reference, and DoNotTransfer only borrows it.
		/// </summary>
		protected Diabetes (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/constructor[@name='Diabetes' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public unsafe Diabetes () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base is given IntPtr.Zero, so Handle is still zero here unless the object is
			// being created from the Java side, where the peer's handle is attached before this
			// body runs. Only the zero case creates a Java object, so a second Java instance is
			// never made for one peer.
			if (Handle == IntPtr.Zero) {
				// StartCreateInstance either constructs the Java object outright or, for a managed
				// subclass, only allocates an instance of the subclass's Java type.
				// FinishCreateInstance then runs the ()V constructor in that second case. The
				// handle is set between the two steps, so that any call the Java constructor makes
				// back into managed code finds this peer.
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("()V", GetType (), null).Handle,
						JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/constructor[@name='Diabetes' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.Peripheral']]"
		[Register (".ctor", "(Lcom/caldara/mobile/Peripheral;)V", "")]
		public unsafe Diabetes (global::TalreDex.Android.Peripheral peripheral) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same check as the default constructor. Here, too, the constructor call and the
			// KeepAlive run only when no Java object exists yet.
			if (Handle == IntPtr.Zero) {
				// One argument slot, allocated on the stack for the length of this call only,
				// which is why the pointer is never stored anywhere.
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null peripheral is passed as a Java null (IntPtr.Zero) rather than failing
				// here. The cast to Java.Lang.Object reaches Handle whatever the declared shape of
				// the Peripheral binding is.
				__args [0] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
				// Same two-step creation as the default constructor, keyed by the one-argument
				// signature. The argument array goes to both steps, because the Java constructor
				// may run in either one.
				SetHandle (
						_members.InstanceMethods.StartCreateInstance ("(Lcom/caldara/mobile/Peripheral;)V", GetType (), __args).Handle,
						JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Lcom/caldara/mobile/Peripheral;)V", this, __args);
				// Keeps the peripheral wrapper reachable until the Java constructor has returned.
				// Without it, the collector could finalize the wrapper during the call and release
				// the handle that __args still carries.
				GC.KeepAlive (peripheral);
			}
		}

		/// <summary>
		/// Cached delegate for Java-to-C# calls of getBloodGlucose. It stays null until its handler
		/// is first asked for and is then reused.
		/// </summary>
		static Delegate cb_getBloodGlucose;
#pragma warning disable 0169
		/// <summary>
		/// Named by the third argument of the getter's Register attribute. The runtime calls it
		/// when it registers native methods for a Java class that extends this one. CreateDelegate
		/// wraps n_GetBloodGlucose so that a managed exception is passed back to Java rather than
		/// crossing JNI unhandled.
		/// </summary>
		static Delegate GetGetBloodGlucoseHandler ()
		{
			// Check-then-assign without a lock: two threads may each build a delegate and the
			// later write wins. Both wrap the same method, so either one serves.
			if (cb_getBloodGlucose == null)
				cb_getBloodGlucose = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetBloodGlucose);
			return cb_getBloodGlucose;
		}

		/// <summary>
		/// Entry point when Java calls getBloodGlucose on an object with a managed peer.
		/// native__this belongs to the calling Java frame, so it is resolved with DoNotTransfer.
		/// The virtual property is then read, so a managed override supplies the value.
		/// </summary>
		static IntPtr n_GetBloodGlucose (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle returns a new local reference for Java to consume, or IntPtr.Zero
			// when the property is null, which Java receives as null.
			return JNIEnv.ToLocalJniHandle (__this.BloodGlucose);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached delegate for Java calls of setBloodGlucose. It is built once, the same way as
		/// cb_getBloodGlucose.
		/// </summary>
		static Delegate cb_setBloodGlucose_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		/// <summary>
		/// The Action has three IntPtr parameters: the JNI environment, the receiving object and
		/// the single BigDecimal argument.
		/// </summary>
		static Delegate GetSetBloodGlucose_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setBloodGlucose_Ljava_math_BigDecimal_ == null)
				cb_setBloodGlucose_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetBloodGlucose_Ljava_math_BigDecimal_);
			return cb_setBloodGlucose_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Both the receiver and the argument are borrowed from Java, so both are wrapped with
		/// DoNotTransfer. A Java null argument arrives as IntPtr.Zero and becomes a C# null.
		/// </summary>
		static void n_SetBloodGlucose_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_bloodGlucose)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal bloodGlucose = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_bloodGlucose, JniHandleOwnership.DoNotTransfer);
			// Assigning through the virtual property lets a managed override see the value first.
			// If the override calls base, the base setter reaches Java nonvirtually, because the
			// instance's type is not Diabetes, so the call does not loop back here.
			__this.BloodGlucose = bloodGlucose;
		}
#pragma warning restore 0169

		/// <summary>
		/// The getter and setter forward to getBloodGlucose and setBloodGlucose on the Java object.
		/// Nothing is cached on the C# side, so every read makes a JNI call and returns whatever
		/// the Java object holds at that moment.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal BloodGlucose {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getBloodGlucose' and count(parameter)=0]"
			[Register ("getBloodGlucose", "()Ljava/math/BigDecimal;", "GetGetBloodGlucoseHandler")]
			get {
				// Key for the method lookup in _members: the Java name, a dot, then the JNI
				// signature, here no parameters and a java.math.BigDecimal return.
				const string __id = "getBloodGlucose.()Ljava/math/BigDecimal;";
				// null means no arguments. The returned local reference is taken over by GetObject
				// through TransferLocalRef, and a Java null comes back as a C# null.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setBloodGlucose' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
			[Register ("setBloodGlucose", "(Ljava/math/BigDecimal;)V", "GetSetBloodGlucose_Ljava_math_BigDecimal_Handler")]
			set {
				// Signature (Ljava/math/BigDecimal;)V: one BigDecimal parameter and a void return.
				const string __id = "setBloodGlucose.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null value goes to Java as null, so the Java setter decides how to treat it,
				// and nothing is thrown on this side.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				// Dispatches virtually for a plain Diabetes. For a managed subclass it calls this
				// class's Java method nonvirtually, so a subclass override that calls base does
				// not recurse.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// __args holds only the raw handle, which the collector does not track. This keeps
				// value reachable until the Java call above has returned.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Delegate cache for getFastingPlasmaGlucoseTest. It is filled lazily by the handler below
		/// and then shared by every later registration.
		/// </summary>
		static Delegate cb_getFastingPlasmaGlucoseTest;
#pragma warning disable 0169
		/// <summary>
		/// Handler named in the getter's Register attribute. After the first call it returns the
		/// same delegate every time.
		/// </summary>
		static Delegate GetGetFastingPlasmaGlucoseTestHandler ()
		{
			if (cb_getFastingPlasmaGlucoseTest == null)
				cb_getFastingPlasmaGlucoseTest = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFastingPlasmaGlucoseTest);
			return cb_getFastingPlasmaGlucoseTest;
		}

		/// <summary>
		/// Runs when Java invokes getFastingPlasmaGlucoseTest on an object with a managed peer. It
		/// reads the C# property, so a managed override decides the result rather than the Java
		/// implementation.
		/// </summary>
		static IntPtr n_GetFastingPlasmaGlucoseTest (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// A null result maps to IntPtr.Zero. A non-null BigDecimal goes back as a fresh local
			// reference owned by the Java caller.
			return JNIEnv.ToLocalJniHandle (__this.FastingPlasmaGlucoseTest);
		}
#pragma warning restore 0169

		static Delegate cb_setFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		/// <summary>
		/// Built on first request. The three-IntPtr Action matches the environment, the receiver
		/// and the one argument.
		/// </summary>
		static Delegate GetSetFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_ == null)
				cb_setFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_);
			return cb_setFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Receiver and argument are borrowed references, hence DoNotTransfer for both. A Java null
		/// argument becomes a C# null.
		/// </summary>
		static void n_SetFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fastingPlasmaGlucoseTest)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal fastingPlasmaGlucoseTest = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_fastingPlasmaGlucoseTest, JniHandleOwnership.DoNotTransfer);
			// Goes through the virtual setter, so the value reaches a managed override before any
			// call back into Java.
			__this.FastingPlasmaGlucoseTest = fastingPlasmaGlucoseTest;
		}
#pragma warning restore 0169

		/// <summary>
		/// Works like BloodGlucose: each access is a JNI round trip to getFastingPlasmaGlucoseTest
		/// or setFastingPlasmaGlucoseTest, with no C# copy kept.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal FastingPlasmaGlucoseTest {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getFastingPlasmaGlucoseTest' and count(parameter)=0]"
			[Register ("getFastingPlasmaGlucoseTest", "()Ljava/math/BigDecimal;", "GetGetFastingPlasmaGlucoseTestHandler")]
			get {
				// Lookup key "getFastingPlasmaGlucoseTest.()Ljava/math/BigDecimal;". The method ID
				// is resolved on the first read and reused after that.
				const string __id = "getFastingPlasmaGlucoseTest.()Ljava/math/BigDecimal;";
				// Ownership of the returned local reference moves to the wrapper that GetObject
				// hands back.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setFastingPlasmaGlucoseTest' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
			[Register ("setFastingPlasmaGlucoseTest", "(Ljava/math/BigDecimal;)V", "GetSetFastingPlasmaGlucoseTest_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setFastingPlasmaGlucoseTest.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Fills the one stack slot with the value's handle, or IntPtr.Zero when value is
				// null.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Stops the value wrapper from being collected while Java still uses the handle in
				// __args.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls of getHba1c. It is null until GetGetHba1cHandler first
		/// runs.
		/// </summary>
		static Delegate cb_getHba1c;
#pragma warning disable 0169
		/// <summary>
		/// Supplies the delegate that the runtime binds to getHba1c for a Java class extending this
		/// one. The delegate is created on the first call only.
		/// </summary>
		static Delegate GetGetHba1cHandler ()
		{
			if (cb_getHba1c == null)
				cb_getHba1c = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetHba1c);
			return cb_getHba1c;
		}

		/// <summary>
		/// Resolves the Java receiver to its managed peer without taking ownership, then reads the
		/// virtual Hba1c property, so an override's value is returned to Java.
		/// </summary>
		static IntPtr n_GetHba1c (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The returned handle is a new local reference, or IntPtr.Zero when Hba1c is null.
			return JNIEnv.ToLocalJniHandle (__this.Hba1c);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for Java calls of setHba1c.
		/// </summary>
		static Delegate cb_setHba1c_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetHba1c_Ljava_math_BigDecimal_Handler ()
		{
			// Lazy creation. A race between threads only builds an extra delegate for the same
			// method.
			if (cb_setHba1c_Ljava_math_BigDecimal_ == null)
				cb_setHba1c_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetHba1c_Ljava_math_BigDecimal_);
			return cb_setHba1c_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Converts both borrowed handles into wrappers and hands the BigDecimal to the virtual
		/// setter. An IntPtr.Zero argument reaches the setter as null.
		/// </summary>
		static void n_SetHba1c_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_hba1c)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal hba1c = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_hba1c, JniHandleOwnership.DoNotTransfer);
			__this.Hba1c = hba1c;
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards to getHba1c and setHba1c. Like the other BigDecimal properties, it keeps no
		/// value of its own.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal Hba1c {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getHba1c' and count(parameter)=0]"
			[Register ("getHba1c", "()Ljava/math/BigDecimal;", "GetGetHba1cHandler")]
			get {
				// Lookup key: name getHba1c, no parameters, BigDecimal return.
				const string __id = "getHba1c.()Ljava/math/BigDecimal;";
				// The invoke returns a local reference. TransferLocalRef lets the new wrapper own
				// it, so nothing has to be deleted here.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setHba1c' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
			[Register ("setHba1c", "(Ljava/math/BigDecimal;)V", "GetSetHba1c_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setHba1c.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Java null for a C# null, and otherwise the wrapper's current handle.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				// Virtual dispatch for Diabetes itself and nonvirtual dispatch for managed
				// subclasses, chosen by comparing the instance's type with this class.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// The handle in __args is only valid while the wrapper lives, so the wrapper is
				// kept alive past the call.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls of getInsulin.
		/// </summary>
		static Delegate cb_getInsulin;
#pragma warning disable 0169
		/// <summary>
		/// Returns the cached delegate, creating it through JNINativeWrapper on first use so
		/// exceptions are turned into Java exceptions.
		/// </summary>
		static Delegate GetGetInsulinHandler ()
		{
			if (cb_getInsulin == null)
				cb_getInsulin = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetInsulin);
			return cb_getInsulin;
		}

		/// <summary>
		/// Java-to-C# bridge for getInsulin: it finds the peer of native__this and returns the
		/// Insulin property's value as a local reference.
		/// </summary>
		static IntPtr n_GetInsulin (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Insulin);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for Java calls of setInsulin.
		/// </summary>
		static Delegate cb_setInsulin_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetInsulin_Ljava_math_BigDecimal_Handler ()
		{
			// Created once, then reused by every native method registration that asks for it.
			if (cb_setInsulin_Ljava_math_BigDecimal_ == null)
				cb_setInsulin_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetInsulin_Ljava_math_BigDecimal_);
			return cb_setInsulin_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// native_insulin is borrowed from the Java caller and is wrapped with DoNotTransfer, so
		/// this method never deletes it.
		/// </summary>
		static void n_SetInsulin_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_insulin)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal insulin = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_insulin, JniHandleOwnership.DoNotTransfer);
			// The virtual setter runs, so an override can inspect or change the value before
			// forwarding to Java.
			__this.Insulin = insulin;
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards to getInsulin and setInsulin. Each read builds a wrapper for the Java
		/// BigDecimal the Java object returns.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal Insulin {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getInsulin' and count(parameter)=0]"
			[Register ("getInsulin", "()Ljava/math/BigDecimal;", "GetGetInsulinHandler")]
			get {
				const string __id = "getInsulin.()Ljava/math/BigDecimal;";
				// Calls getInsulin with no arguments and wraps the result. A Java null gives null
				// here.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setInsulin' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
			[Register ("setInsulin", "(Ljava/math/BigDecimal;)V", "GetSetInsulin_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setInsulin.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// Null becomes Java null. Otherwise the value's handle is passed.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps value alive through the JNI call, since only its raw handle is stored in
				// __args.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls of getOralGlucoseToleranceTest.
		/// </summary>
		static Delegate cb_getOralGlucoseToleranceTest;
#pragma warning disable 0169
		/// <summary>
		/// Handler named by the getter's Register attribute. It builds the delegate once.
		/// </summary>
		static Delegate GetGetOralGlucoseToleranceTestHandler ()
		{
			if (cb_getOralGlucoseToleranceTest == null)
				cb_getOralGlucoseToleranceTest = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOralGlucoseToleranceTest);
			return cb_getOralGlucoseToleranceTest;
		}

		/// <summary>
		/// Reads OralGlucoseToleranceTest through the managed peer and returns it to Java as a new
		/// local reference, or IntPtr.Zero for null.
		/// </summary>
		static IntPtr n_GetOralGlucoseToleranceTest (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.OralGlucoseToleranceTest);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for Java calls of setOralGlucoseToleranceTest.
		/// </summary>
		static Delegate cb_setOralGlucoseToleranceTest_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetOralGlucoseToleranceTest_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setOralGlucoseToleranceTest_Ljava_math_BigDecimal_ == null)
				cb_setOralGlucoseToleranceTest_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOralGlucoseToleranceTest_Ljava_math_BigDecimal_);
			return cb_setOralGlucoseToleranceTest_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Both handles are borrowed. The argument is wrapped and assigned through the virtual
		/// property.
		/// </summary>
		static void n_SetOralGlucoseToleranceTest_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_oralGlucoseToleranceTest)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal oralGlucoseToleranceTest = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_oralGlucoseToleranceTest, JniHandleOwnership.DoNotTransfer);
			__this.OralGlucoseToleranceTest = oralGlucoseToleranceTest;
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards to getOralGlucoseToleranceTest and setOralGlucoseToleranceTest on the Java
		/// object, with every access going over JNI.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal OralGlucoseToleranceTest {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getOralGlucoseToleranceTest' and count(parameter)=0]"
			[Register ("getOralGlucoseToleranceTest", "()Ljava/math/BigDecimal;", "GetGetOralGlucoseToleranceTestHandler")]
			get {
				const string __id = "getOralGlucoseToleranceTest.()Ljava/math/BigDecimal;";
				// The returned local reference is owned by the wrapper from then on. It is not
				// deleted here.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setOralGlucoseToleranceTest' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
			[Register ("setOralGlucoseToleranceTest", "(Ljava/math/BigDecimal;)V", "GetSetOralGlucoseToleranceTest_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setOralGlucoseToleranceTest.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// The argument slot holds IntPtr.Zero for null or the BigDecimal's handle.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Without this, value could be collected before Java has finished reading the
				// handle.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls of getRandomPlasmaGlucoseTest.
		/// </summary>
		static Delegate cb_getRandomPlasmaGlucoseTest;
#pragma warning disable 0169
		/// <summary>
		/// Lazily creates the exception-wrapping delegate around n_GetRandomPlasmaGlucoseTest.
		/// </summary>
		static Delegate GetGetRandomPlasmaGlucoseTestHandler ()
		{
			if (cb_getRandomPlasmaGlucoseTest == null)
				cb_getRandomPlasmaGlucoseTest = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRandomPlasmaGlucoseTest);
			return cb_getRandomPlasmaGlucoseTest;
		}

		/// <summary>
		/// Finds the managed peer without taking ownership and returns its RandomPlasmaGlucoseTest
		/// as a local reference for the Java caller.
		/// </summary>
		static IntPtr n_GetRandomPlasmaGlucoseTest (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.RandomPlasmaGlucoseTest);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for Java calls of setRandomPlasmaGlucoseTest.
		/// </summary>
		static Delegate cb_setRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_ == null)
				cb_setRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_);
			return cb_setRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Wraps the borrowed receiver and argument and passes the value to the virtual property
		/// setter.
		/// </summary>
		static void n_SetRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_randomPlasmaGlucoseTest)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal randomPlasmaGlucoseTest = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_randomPlasmaGlucoseTest, JniHandleOwnership.DoNotTransfer);
			__this.RandomPlasmaGlucoseTest = randomPlasmaGlucoseTest;
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards to getRandomPlasmaGlucoseTest and setRandomPlasmaGlucoseTest. No value is
		/// cached on the C# side.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal RandomPlasmaGlucoseTest {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getRandomPlasmaGlucoseTest' and count(parameter)=0]"
			[Register ("getRandomPlasmaGlucoseTest", "()Ljava/math/BigDecimal;", "GetGetRandomPlasmaGlucoseTestHandler")]
			get {
				const string __id = "getRandomPlasmaGlucoseTest.()Ljava/math/BigDecimal;";
				// No arguments. The Java result is wrapped and its local reference is transferred
				// to the wrapper.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setRandomPlasmaGlucoseTest' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
			[Register ("setRandomPlasmaGlucoseTest", "(Ljava/math/BigDecimal;)V", "GetSetRandomPlasmaGlucoseTest_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setRandomPlasmaGlucoseTest.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null value is passed as Java null.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Extends value's lifetime to the end of the call.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls of getTriglyceride.
		/// </summary>
		static Delegate cb_getTriglyceride;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate on first request and returns the cached one after that.
		/// </summary>
		static Delegate GetGetTriglycerideHandler ()
		{
			if (cb_getTriglyceride == null)
				cb_getTriglyceride = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTriglyceride);
			return cb_getTriglyceride;
		}

		/// <summary>
		/// Reads the Triglyceride property of the managed peer and hands Java a new local
		/// reference, or IntPtr.Zero for null.
		/// </summary>
		static IntPtr n_GetTriglyceride (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Triglyceride);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate cache for Java calls of setTriglyceride.
		/// </summary>
		static Delegate cb_setTriglyceride_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetTriglyceride_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setTriglyceride_Ljava_math_BigDecimal_ == null)
				cb_setTriglyceride_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetTriglyceride_Ljava_math_BigDecimal_);
			return cb_setTriglyceride_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// The borrowed argument handle becomes a wrapper or null and goes to the virtual setter.
		/// </summary>
		static void n_SetTriglyceride_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_triglyceride)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal triglyceride = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_triglyceride, JniHandleOwnership.DoNotTransfer);
			__this.Triglyceride = triglyceride;
		}
#pragma warning restore 0169

		/// <summary>
		/// Forwards to getTriglyceride and setTriglyceride on the Java object.
		/// </summary>
		public virtual unsafe global::Java.Math.BigDecimal Triglyceride {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getTriglyceride' and count(parameter)=0]"
			[Register ("getTriglyceride", "()Ljava/math/BigDecimal;", "GetGetTriglycerideHandler")]
			get {
				const string __id = "getTriglyceride.()Ljava/math/BigDecimal;";
				// The result is wrapped with TransferLocalRef, so the wrapper releases the local
				// reference.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
			}
			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setTriglyceride' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
			[Register ("setTriglyceride", "(Ljava/math/BigDecimal;)V", "GetSetTriglyceride_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setTriglyceride.(Ljava/math/BigDecimal;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// One argument slot, with Java null for a C# null.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps value reachable until Java returns.
				GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Delegate cache for Java calls of getBloodGlucoseWithUnit, which unlike the plain getter
		/// takes one argument.
		/// </summary>
		static Delegate cb_getBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_;
#pragma warning disable 0169
		/// <summary>
		/// Func with four IntPtr types: environment, receiver, the unit argument and the returned
		/// reference.
		/// </summary>
		static Delegate GetGetBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_Handler ()
		{
			if (cb_getBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_ == null)
				cb_getBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_);
			return cb_getBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_;
		}

		/// <summary>
		/// Resolves the receiver and the unit from borrowed references, calls the virtual C#
		/// method, and returns its result to Java as a new local reference.
		/// </summary>
		static IntPtr n_GetBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_ (IntPtr jnienv, IntPtr native__this, IntPtr native_unit)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The unit is wrapped as the Glucose type nested in the Unit binding. A Java null unit
			// becomes a C# null.
			global::TalreDex.Android.Record.Unit.Glucose unit = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Unit.Glucose> (native_unit, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetBloodGlucoseWithUnit (unit));
			return __ret;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getBloodGlucoseWithUnit' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.record.Unit.Glucose']]"
		[Register ("getBloodGlucoseWithUnit", "(Lcom/caldara/mobile/record/Unit$Glucose;)Ljava/math/BigDecimal;", "GetGetBloodGlucoseWithUnit_Lcom_talredex_record_Unit_Glucose_Handler")]
		public virtual unsafe global::Java.Math.BigDecimal GetBloodGlucoseWithUnit (global::TalreDex.Android.Record.Unit.Glucose unit)
		{
			// Calls getBloodGlucoseWithUnit on the Java object. Whatever that Java method computes
			// for the given unit is returned unchanged.
			const string __id = "getBloodGlucoseWithUnit.(Lcom/caldara/mobile/record/Unit$Glucose;)Ljava/math/BigDecimal;";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null unit is sent as Java null, and the Java method decides what happens then.
			__args [0] = new JniArgumentValue ((unit == null) ? IntPtr.Zero : ((global::Java.Lang.Object) unit).Handle);
			// The result is wrapped before KeepAlive runs, so unit stays reachable for the whole
			// call. The returned reference belongs to the new wrapper.
			global::Java.Math.BigDecimal __result = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, __args).Handle, JniHandleOwnership.TransferLocalRef);
			// Ends the span in which unit must stay alive. Moving this above the invoke would let
			// the collector release the handle in __args during the call.
			GC.KeepAlive (unit);
			return __result;
		}

		/// <summary>
		/// Delegate cache for Java calls of getEvent.
		/// </summary>
		static Delegate cb_getEvent;
#pragma warning disable 0169
		/// <summary>
		/// Handler named by GetEvent's Register attribute. It builds the delegate once.
		/// </summary>
		static Delegate GetGetEventHandler ()
		{
			if (cb_getEvent == null)
				cb_getEvent = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetEvent);
			return cb_getEvent;
		}

		/// <summary>
		/// Returns the managed override's Event to Java as a local reference, or IntPtr.Zero when
		/// it returns null.
		/// </summary>
		static IntPtr n_GetEvent (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetEvent ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getEvent' and count(parameter)=0]"
		[Register ("getEvent", "()Lcom/caldara/mobile/record/Diabetes$Event;", "GetGetEventHandler")]
		public virtual unsafe global::TalreDex.Android.Record.Diabetes.Event GetEvent ()
		{
			// Signature with no parameters, returning the nested Event enum. The dollar sign is
			// how JNI names a nested class.
			const string __id = "getEvent.()Lcom/caldara/mobile/record/Diabetes$Event;";
			// The returned constant is wrapped as Diabetes.Event, so callers compare it with
			// Event.Exercise and the other constants.
			return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for Java calls of getMealRelationship.
		/// </summary>
		static Delegate cb_getMealRelationship;
#pragma warning disable 0169
		/// <summary>
		/// Returns the cached delegate, creating it on the first request.
		/// </summary>
		static Delegate GetGetMealRelationshipHandler ()
		{
			if (cb_getMealRelationship == null)
				cb_getMealRelationship = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetMealRelationship);
			return cb_getMealRelationship;
		}

		/// <summary>
		/// Finds the managed peer and returns the MealRelationship from the virtual
		/// GetMealRelationship, so an override's choice reaches Java.
		/// </summary>
		static IntPtr n_GetMealRelationship (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetMealRelationship ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getMealRelationship' and count(parameter)=0]"
		[Register ("getMealRelationship", "()Lcom/caldara/mobile/record/Diabetes$MealRelationship;", "GetGetMealRelationshipHandler")]
		public virtual unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship GetMealRelationship ()
		{
			// Key for getMealRelationship, which takes no parameters and returns the nested
			// MealRelationship enum.
			const string __id = "getMealRelationship.()Lcom/caldara/mobile/record/Diabetes$MealRelationship;";
			// Wraps the returned enum constant. A Java null gives a C# null.
			return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for Java calls of getOutOfRange.
		/// </summary>
		static Delegate cb_getOutOfRange;
#pragma warning disable 0169
		/// <summary>
		/// Built on first use around n_GetOutOfRange, then reused.
		/// </summary>
		static Delegate GetGetOutOfRangeHandler ()
		{
			if (cb_getOutOfRange == null)
				cb_getOutOfRange = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetOutOfRange);
			return cb_getOutOfRange;
		}

		/// <summary>
		/// Returns the virtual GetOutOfRange result to Java as a local reference.
		/// </summary>
		static IntPtr n_GetOutOfRange (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetOutOfRange ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getOutOfRange' and count(parameter)=0]"
		[Register ("getOutOfRange", "()Lcom/caldara/mobile/record/Diabetes$OutOfRange;", "GetGetOutOfRangeHandler")]
		public virtual unsafe global::TalreDex.Android.Record.Diabetes.OutOfRange GetOutOfRange ()
		{
			// Key for getOutOfRange: no parameters, returns the nested OutOfRange enum.
			const string __id = "getOutOfRange.()Lcom/caldara/mobile/record/Diabetes$OutOfRange;";
			// The Java constant comes back wrapped as Diabetes.OutOfRange, and the wrapper takes
			// over the local reference.
			return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.OutOfRange> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for Java calls of getcPeptide.
		/// </summary>
		static Delegate cb_getcPeptide;
#pragma warning disable 0169
		/// <summary>
		/// Creates the delegate on the first call and returns the cached one afterwards.
		/// </summary>
		static Delegate GetGetcPeptideHandler ()
		{
			if (cb_getcPeptide == null)
				cb_getcPeptide = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetcPeptide);
			return cb_getcPeptide;
		}

		/// <summary>
		/// Reads GetcPeptide through the managed peer, so an override's value goes back to Java.
		/// </summary>
		static IntPtr n_GetcPeptide (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.GetcPeptide ());
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='getcPeptide' and count(parameter)=0]"
		[Register ("getcPeptide", "()Ljava/math/BigDecimal;", "GetGetcPeptideHandler")]
		public virtual unsafe global::Java.Math.BigDecimal GetcPeptide ()
		{
			// This value is exposed as a GetcPeptide and SetcPeptide method pair rather than a
			// property, but it crosses JNI the same way as the BigDecimal properties.
			const string __id = "getcPeptide.()Ljava/math/BigDecimal;";
			// The returned BigDecimal reference is transferred to the new wrapper, and a Java null
			// yields null.
			return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate cache for Java calls of setBloodGlucoseWithUnit.
		/// </summary>
		static Delegate cb_setBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_;
#pragma warning disable 0169
		/// <summary>
		/// Action with four IntPtr parameters: environment, receiver, the BigDecimal and the unit.
		/// </summary>
		static Delegate GetSetBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_Handler ()
		{
			if (cb_setBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_ == null)
				cb_setBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SetBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_);
			return cb_setBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_;
		}

		/// <summary>
		/// Three borrowed references: the receiver, the BigDecimal value and the unit. All of them
		/// use DoNotTransfer.
		/// </summary>
		static void n_SetBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_ (IntPtr jnienv, IntPtr native__this, IntPtr native_bloodGlucose, IntPtr native_unit)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal bloodGlucose = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_bloodGlucose, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.Record.Unit.Glucose unit = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Unit.Glucose> (native_unit, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual method, so a managed override receives both arguments before
			// anything reaches Java.
			__this.SetBloodGlucoseWithUnit (bloodGlucose, unit);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setBloodGlucoseWithUnit' and count(parameter)=2 and parameter[1][@type='java.math.BigDecimal'] and parameter[2][@type='com.caldara.mobile.record.Unit.Glucose']]"
		[Register ("setBloodGlucoseWithUnit", "(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Glucose;)V", "GetSetBloodGlucoseWithUnit_Ljava_math_BigDecimal_Lcom_talredex_record_Unit_Glucose_Handler")]
		public virtual unsafe void SetBloodGlucoseWithUnit (global::Java.Math.BigDecimal bloodGlucose, global::TalreDex.Android.Record.Unit.Glucose unit)
		{
			// The signature takes the BigDecimal first and then the Glucose unit. __args must keep
			// that order, value at index 0 and unit at index 1, or the Java method would receive
			// mismatched types.
			const string __id = "setBloodGlucoseWithUnit.(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Glucose;)V";
			// Two slots, one per parameter, released when the method returns.
			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			__args [0] = new JniArgumentValue ((bloodGlucose == null) ? IntPtr.Zero : ((global::Java.Lang.Object) bloodGlucose).Handle);
			__args [1] = new JniArgumentValue ((unit == null) ? IntPtr.Zero : ((global::Java.Lang.Object) unit).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Each KeepAlive covers one of the two handles in __args, so neither wrapper can be
			// collected until Java returns.
			GC.KeepAlive (bloodGlucose);
			GC.KeepAlive (unit);
		}

		/// <summary>
		/// Delegate cache for Java calls of setEvent.
		/// </summary>
		static Delegate cb_setEvent_Lcom_talredex_record_Diabetes_Event_;
#pragma warning disable 0169
		/// <summary>
		/// Lazily builds the delegate that forwards Java's setEvent to
		/// n_SetEvent_Lcom_talredex_record_Diabetes_Event_.
		/// </summary>
		static Delegate GetSetEvent_Lcom_talredex_record_Diabetes_Event_Handler ()
		{
			if (cb_setEvent_Lcom_talredex_record_Diabetes_Event_ == null)
				cb_setEvent_Lcom_talredex_record_Diabetes_Event_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetEvent_Lcom_talredex_record_Diabetes_Event_);
			return cb_setEvent_Lcom_talredex_record_Diabetes_Event_;
		}

		/// <summary>
		/// Wraps the borrowed Event handle, which may be null, and passes it to the virtual
		/// SetEvent.
		/// </summary>
		static void n_SetEvent_Lcom_talredex_record_Diabetes_Event_ (IntPtr jnienv, IntPtr native__this, IntPtr native_e)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.Record.Diabetes.Event e = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (native_e, JniHandleOwnership.DoNotTransfer);
			__this.SetEvent (e);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setEvent' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.record.Diabetes.Event']]"
		[Register ("setEvent", "(Lcom/caldara/mobile/record/Diabetes$Event;)V", "GetSetEvent_Lcom_talredex_record_Diabetes_Event_Handler")]
		public virtual unsafe void SetEvent (global::TalreDex.Android.Record.Diabetes.Event e)
		{
			// Signature: one Diabetes$Event parameter and a void return.
			const string __id = "setEvent.(Lcom/caldara/mobile/record/Diabetes$Event;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// The constant's handle, or Java null when e is null.
			__args [0] = new JniArgumentValue ((e == null) ? IntPtr.Zero : ((global::Java.Lang.Object) e).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Keeps the Event wrapper reachable until the Java call has returned.
			GC.KeepAlive (e);
		}

		/// <summary>
		/// Delegate cache for Java calls of setMealRelationship.
		/// </summary>
		static Delegate cb_setMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_;
#pragma warning disable 0169
		/// <summary>
		/// Created once, then shared.
		/// </summary>
		static Delegate GetSetMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_Handler ()
		{
			if (cb_setMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_ == null)
				cb_setMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_);
			return cb_setMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_;
		}

		/// <summary>
		/// The borrowed MealRelationship handle becomes a wrapper and is handed to the virtual
		/// setter.
		/// </summary>
		static void n_SetMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_ (IntPtr jnienv, IntPtr native__this, IntPtr native_mealRelationship)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.Record.Diabetes.MealRelationship mealRelationship = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (native_mealRelationship, JniHandleOwnership.DoNotTransfer);
			__this.SetMealRelationship (mealRelationship);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setMealRelationship' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.record.Diabetes.MealRelationship']]"
		[Register ("setMealRelationship", "(Lcom/caldara/mobile/record/Diabetes$MealRelationship;)V", "GetSetMealRelationship_Lcom_talredex_record_Diabetes_MealRelationship_Handler")]
		public virtual unsafe void SetMealRelationship (global::TalreDex.Android.Record.Diabetes.MealRelationship mealRelationship)
		{
			// Signature: one Diabetes$MealRelationship parameter and a void return.
			const string __id = "setMealRelationship.(Lcom/caldara/mobile/record/Diabetes$MealRelationship;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null mealRelationship reaches Java as null.
			__args [0] = new JniArgumentValue ((mealRelationship == null) ? IntPtr.Zero : ((global::Java.Lang.Object) mealRelationship).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Prevents collection of the wrapper while its handle sits in __args.
			GC.KeepAlive (mealRelationship);
		}

		/// <summary>
		/// Delegate cache for Java calls of setOutOfRange.
		/// </summary>
		static Delegate cb_setOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_;
#pragma warning disable 0169
		/// <summary>
		/// Builds the delegate for n_SetOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_ on
		/// first request.
		/// </summary>
		static Delegate GetSetOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_Handler ()
		{
			if (cb_setOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_ == null)
				cb_setOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_);
			return cb_setOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_;
		}

		/// <summary>
		/// Wraps the borrowed OutOfRange handle and calls the virtual SetOutOfRange.
		/// </summary>
		static void n_SetOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_ (IntPtr jnienv, IntPtr native__this, IntPtr native_outOfRange)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::TalreDex.Android.Record.Diabetes.OutOfRange outOfRange = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.OutOfRange> (native_outOfRange, JniHandleOwnership.DoNotTransfer);
			__this.SetOutOfRange (outOfRange);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setOutOfRange' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.record.Diabetes.OutOfRange']]"
		[Register ("setOutOfRange", "(Lcom/caldara/mobile/record/Diabetes$OutOfRange;)V", "GetSetOutOfRange_Lcom_talredex_record_Diabetes_OutOfRange_Handler")]
		public virtual unsafe void SetOutOfRange (global::TalreDex.Android.Record.Diabetes.OutOfRange outOfRange)
		{
			// Signature: one Diabetes$OutOfRange parameter and a void return.
			const string __id = "setOutOfRange.(Lcom/caldara/mobile/record/Diabetes$OutOfRange;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// Java null for null, and otherwise the constant's handle.
			__args [0] = new JniArgumentValue ((outOfRange == null) ? IntPtr.Zero : ((global::Java.Lang.Object) outOfRange).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Keeps outOfRange alive for the duration of the call.
			GC.KeepAlive (outOfRange);
		}

		/// <summary>
		/// Delegate cache for Java calls of setcPeptide.
		/// </summary>
		static Delegate cb_setcPeptide_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		/// <summary>
		/// Created lazily and reused.
		/// </summary>
		static Delegate GetSetcPeptide_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setcPeptide_Ljava_math_BigDecimal_ == null)
				cb_setcPeptide_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetcPeptide_Ljava_math_BigDecimal_);
			return cb_setcPeptide_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Converts the borrowed BigDecimal handle and passes it to the virtual SetcPeptide.
		/// </summary>
		static void n_SetcPeptide_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_cPeptide)
		{
			global::TalreDex.Android.Record.Diabetes __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal cPeptide = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_cPeptide, JniHandleOwnership.DoNotTransfer);
			__this.SetcPeptide (cPeptide);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes']/method[@name='setcPeptide' and count(parameter)=1 and parameter[1][@type='java.math.BigDecimal']]"
		[Register ("setcPeptide", "(Ljava/math/BigDecimal;)V", "GetSetcPeptide_Ljava_math_BigDecimal_Handler")]
		public virtual unsafe void SetcPeptide (global::Java.Math.BigDecimal cPeptide)
		{
			// Signature: one BigDecimal parameter and a void return, matching the other setters.
			const string __id = "setcPeptide.(Ljava/math/BigDecimal;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// A null cPeptide becomes a Java null argument.
			__args [0] = new JniArgumentValue ((cPeptide == null) ? IntPtr.Zero : ((global::Java.Lang.Object) cPeptide).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Keeps cPeptide reachable until Java has returned.
			GC.KeepAlive (cPeptide);
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']"
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Diabetes$Event", DoNotGenerateAcw=true)]
		public sealed class Event : global::Java.Lang.Enum {

			/// <summary>
			/// Separate table for the nested enum's Java class. It hides the outer _members, so
			/// code inside Event resolves valueOf, values and the constants against the enum, not
			/// the record.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Diabetes$Event", typeof (Event));

			/// <summary>
			/// JNI class handle of the Event enum.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Gives the runtime the enum's table instead of the one inherited through
			/// Java.Lang.Enum.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Type pair the runtime compares against for Event instances.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so Event values come only from Java, through the constant properties,
			/// ValueOf or Values, and are never built in C#.
			/// </summary>
			internal Event (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Diabetes$Event;", "")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.Event ValueOf (string name)
			{
				// Creates a Java string as a local reference. It has to be deleted by hand, which
				// the finally block does even when valueOf throws.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					// Java's enum valueOf matches the exact constant name. "EXERCISE" gives the
					// same constant as Exercise, while "Exercise" or "exercise" matches nothing
					// and Java raises IllegalArgumentException, which surfaces here as a managed
					// exception.
					JniObjectReference __result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Diabetes$Event;", __args);
					// The returned local reference is transferred to the wrapper.
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (__result.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs after the result is wrapped, so the string is not deleted while valueOf
					// may still read it.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/caldara/mobile/record/Diabetes$Event;", "")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.Event[] Values ()
			{
				// Java's values() returns a new array on each call, in the Java declaration order,
				// which need not match the order of the properties below. GetArray turns it into a
				// managed Event[] and takes over the array's local reference.
				global::TalreDex.Android.Record.Diabetes.Event[] __result = (global::TalreDex.Android.Record.Diabetes.Event[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/caldara/mobile/record/Diabetes$Event;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.Diabetes.Event));
				return __result;
			}

			/// <summary>
			/// Each constant is a static property that reads the static field again on every
			/// access. The field key is the constant's name, a dot, then the enum's own type
			/// signature.
			/// </summary>
			[Register ("EXERCISE")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.Event Exercise {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']/field[@name='EXERCISE']"
				get {
					// Fetches the EXERCISE static field and wraps it, taking over the local
					// reference.
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (_members.StaticFields.GetObjectValue ("EXERCISE.Lcom/caldara/mobile/record/Diabetes$Event;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the MEDICATION static field on every access.
			/// </summary>
			[Register ("MEDICATION")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.Event Medication {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']/field[@name='MEDICATION']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (_members.StaticFields.GetObjectValue ("MEDICATION.Lcom/caldara/mobile/record/Diabetes$Event;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the NONE static field of the Event enum, which is a separate constant from
			/// MealRelationship.None.
			/// </summary>
			[Register ("NONE")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.Event None {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']/field[@name='NONE']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (_members.StaticFields.GetObjectValue ("NONE.Lcom/caldara/mobile/record/Diabetes$Event;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the OTHER static field on every access.
			/// </summary>
			[Register ("OTHER")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.Event Other {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']/field[@name='OTHER']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (_members.StaticFields.GetObjectValue ("OTHER.Lcom/caldara/mobile/record/Diabetes$Event;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the SICK static field on every access.
			/// </summary>
			[Register ("SICK")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.Event Sick {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.Event']/field[@name='SICK']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.Event> (_members.StaticFields.GetObjectValue ("SICK.Lcom/caldara/mobile/record/Diabetes$Event;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']"
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Diabetes$MealRelationship", DoNotGenerateAcw=true)]
		public sealed class MealRelationship : global::Java.Lang.Enum {

			/// <summary>
			/// Lookup table for the MealRelationship enum's Java class, hiding the outer _members
			/// inside this type.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Diabetes$MealRelationship", typeof (MealRelationship));

			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points the runtime at the enum's table.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Type pair used to recognise MealRelationship instances.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so instances come only from Java constants, ValueOf or Values.
			/// </summary>
			internal MealRelationship (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/method[@name='getName' and count(parameter)=0]"
			public unsafe string Name {
				// getName is a method declared on this Java enum itself, not Enum.name().
				// InvokeAbstractObjectMethod always dispatches virtually, so a constant whose Java
				// class overrides getName supplies its own result.
				[Register ("getName", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getName.()Ljava/lang/String;";
					// GetString converts the Java string and, with TransferLocalRef, deletes the
					// local reference. A Java null gives a C# null.
					return JNIEnv.GetString (_members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null).Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Diabetes$MealRelationship;", "")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship ValueOf (string name)
			{
				// Local Java string for the name. It is deleted in finally whether valueOf
				// succeeds or throws.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					// Exact-name match: "FASTING" returns the constant behind Fasting, while
					// "Fasting" fails in Java with IllegalArgumentException.
					JniObjectReference __result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Diabetes$MealRelationship;", __args);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (__result.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Deleting after the wrap means the string outlives the call that reads it.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/caldara/mobile/record/Diabetes$MealRelationship;", "")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship[] Values ()
			{
				// Fresh Java array per call, converted to MealRelationship[]. Its order follows
				// the Java declaration.
				global::TalreDex.Android.Record.Diabetes.MealRelationship[] __result = (global::TalreDex.Android.Record.Diabetes.MealRelationship[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/caldara/mobile/record/Diabetes$MealRelationship;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.Diabetes.MealRelationship));
				return __result;
			}

			/// <summary>
			/// Each access reads the AFTER static field again and wraps it.
			/// </summary>
			[Register ("AFTER")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship After {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/field[@name='AFTER']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (_members.StaticFields.GetObjectValue ("AFTER.Lcom/caldara/mobile/record/Diabetes$MealRelationship;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the BEFORE static field on each access.
			/// </summary>
			[Register ("BEFORE")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship Before {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/field[@name='BEFORE']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (_members.StaticFields.GetObjectValue ("BEFORE.Lcom/caldara/mobile/record/Diabetes$MealRelationship;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the FASTING static field on each access.
			/// </summary>
			[Register ("FASTING")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship Fasting {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/field[@name='FASTING']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (_members.StaticFields.GetObjectValue ("FASTING.Lcom/caldara/mobile/record/Diabetes$MealRelationship;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// The NONE constant of MealRelationship, distinct from Event.None even though the
			/// field names are the same.
			/// </summary>
			[Register ("NONE")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship None {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/field[@name='NONE']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (_members.StaticFields.GetObjectValue ("NONE.Lcom/caldara/mobile/record/Diabetes$MealRelationship;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the RANDOM static field on each access.
			/// </summary>
			[Register ("RANDOM")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.MealRelationship Random {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.MealRelationship']/field[@name='RANDOM']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.MealRelationship> (_members.StaticFields.GetObjectValue ("RANDOM.Lcom/caldara/mobile/record/Diabetes$MealRelationship;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
		}
		// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.OutOfRange']"
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Diabetes$OutOfRange", DoNotGenerateAcw=true)]
		public sealed class OutOfRange : global::Java.Lang.Enum {

			/// <summary>
			/// Lookup table for the OutOfRange enum's Java class, hiding the outer _members within
			/// this type.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Diabetes$OutOfRange", typeof (OutOfRange));

			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Points the runtime at the enum's own table.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get {
					return _members;
				}
			}

			/// <summary>
			/// Type pair used to recognise OutOfRange instances.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Internal, so instances come only from Java constants, ValueOf or Values.
			/// </summary>
			internal OutOfRange (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.OutOfRange']/method[@name='valueOf' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
			[Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Diabetes$OutOfRange;", "")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.OutOfRange ValueOf (string name)
			{
				// Local Java string for the name, released in finally.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					// Uses the Java constant names, not the C# property names: "IN_RANGE" returns
					// the constant behind InRange, while "InRange" matches nothing and Java throws
					// IllegalArgumentException.
					JniObjectReference __result = _members.StaticMethods.InvokeObjectMethod ("valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Diabetes$OutOfRange;", __args);
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.OutOfRange> (__result.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Runs on both success and failure, so the local reference to the name is
					// never left behind.
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.OutOfRange']/method[@name='values' and count(parameter)=0]"
			[Register ("values", "()[Lcom/caldara/mobile/record/Diabetes$OutOfRange;", "")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.OutOfRange[] Values ()
			{
				// Fresh Java array per call, converted to OutOfRange[] in Java declaration order.
				global::TalreDex.Android.Record.Diabetes.OutOfRange[] __result = (global::TalreDex.Android.Record.Diabetes.OutOfRange[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod ("values.()[Lcom/caldara/mobile/record/Diabetes$OutOfRange;", null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.Diabetes.OutOfRange));
				return __result;
			}

			/// <summary>
			/// Read from the HIGH static field on every access.
			/// </summary>
			[Register ("HIGH")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.OutOfRange High {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.OutOfRange']/field[@name='HIGH']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.OutOfRange> (_members.StaticFields.GetObjectValue ("HIGH.Lcom/caldara/mobile/record/Diabetes$OutOfRange;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// The C# name InRange maps to the Java field IN_RANGE, and it is that field name which
			/// appears in the lookup key.
			/// </summary>
			[Register ("IN_RANGE")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.OutOfRange InRange {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.OutOfRange']/field[@name='IN_RANGE']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.OutOfRange> (_members.StaticFields.GetObjectValue ("IN_RANGE.Lcom/caldara/mobile/record/Diabetes$OutOfRange;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Read from the LOW static field on every access.
			/// </summary>
			[Register ("LOW")]
			public static unsafe global::TalreDex.Android.Record.Diabetes.OutOfRange Low {
				// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Diabetes.OutOfRange']/field[@name='LOW']"
				get {
					return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Diabetes.OutOfRange> (_members.StaticFields.GetObjectValue ("LOW.Lcom/caldara/mobile/record/Diabetes$OutOfRange;").Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
		}
	}
}

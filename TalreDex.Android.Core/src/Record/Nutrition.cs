/*
 * Wraps a Java nutrition record object so that managed code can use it. Each property read or
 * write is forwarded across JNI to the matching Java getter or setter. Amounts travel as
 * java.math.BigDecimal objects and the title travels as a string. All calls go through the single
 * static _members table, which resolves Java method IDs from "name.signature" strings. Each
 * property also has a static n_ callback and a cb_ delegate that is built on first use and named
 * in its Register attribute, so Java can call back into a managed subclass that overrides the
 * property. Constructors either adopt a Java object that already exists or create a new one in two
 * steps, start and then finish.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.Record {

	/// <summary>
	/// <para>A <c>Nutrition</c> object contains nutrition and food consumption information.</para>
	/// </summary>
	/// <java-name>
	/// com/caldara/mobile/record/Nutrition
	/// </java-name>
	[global::Android.Runtime.Register ("com/caldara/mobile/record/Nutrition", DoNotGenerateAcw=true)]
	public class Nutrition : global::TalreDex.Android.Record.BaseRecord, global::Java.IO.ISerializable {

		/// <summary>
		/// One table shared by all instances. It ties the Java class name to this managed type and
		/// caches resolved method IDs, so each "name.signature" string is looked up only once. It
		/// is declared new to hide the base record's table, because calls made here must resolve
		/// against this Java class and not the base class.
		/// </summary>
		internal new static readonly global::Java.Interop.JniPeerMembers _members = new global::Android.Runtime.XAPeerMembers ("com/caldara/mobile/record/Nutrition", typeof (Nutrition));

		/// <summary>
		/// Raw JNI class handle taken from the cached peer type. It hides the base class's property
		/// of the same name, so code in this type gets the Nutrition class handle rather than the
		/// base record's.
		/// </summary>
		internal static new IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// Returning this type's table makes member calls routed through JniPeerMembers resolve
		/// against the Nutrition Java class, even when they start in base-class code.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType below, this lets the runtime tell whether an instance is
		/// exactly this class or a managed subclass. That distinction affects how virtual calls are
		/// dispatched, so an overriding subclass does not simply call back into itself.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		/// <summary>
		/// The managed type paired with the threshold class above. Both come from the same _members
		/// table, so they always describe the same Java and managed class pair.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Used by the runtime to wrap a Java object that already exists. The transfer argument
		/// says whether this wrapper takes over the given JNI reference or must leave it with the
		/// caller.
		/// </summary>
		protected Nutrition (IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/constructor[@name='Nutrition' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe Nutrition ()
			: base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// The base call was given IntPtr.Zero, so a nonzero handle here means the Java object
			// already exists, for example when Java created it and the runtime is activating this
			// managed peer. Creating a second object at this point would leave one of the two
			// without a partner.
			if (Handle != IntPtr.Zero)
				return;

			// Uses GetType() instead of typeof(Nutrition), so that a managed subclass has its own
			// Java type allocated rather than a plain Nutrition object.
			var __id = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			// TransferLocalRef hands the local reference over to the wrapper. The wrapper keeps
			// its own reference and disposes of the local one, so the caller must not delete it
			// afterward.
			SetHandle (__id.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			// Runs the Java no-argument constructor on the object allocated above. The handle is
			// set first so that calls back into managed code made while the Java constructor runs
			// can map the new object to this instance.
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/constructor[@name='Nutrition' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.Peripheral']]"
		[global::Android.Runtime.Register (".ctor", "(Lcom/caldara/mobile/Peripheral;)V", "")]
		public unsafe Nutrition (Peripheral peripheral)
			: base (IntPtr.Zero, global::Android.Runtime.JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as in the default constructor: a handle that is already set means
			// the Java side created the object, and a second one must not be made.
			if (Handle != IntPtr.Zero)
				return;

			// JNI signature used both to find the constructor and to run it. The start and finish
			// calls below must receive the same string.
			const string __id = "(Lcom/caldara/mobile/Peripheral;)V";
			var __args = stackalloc JniArgumentValue [1];
			// A null peripheral reaches Java as a null reference. Otherwise the wrapper's current
			// JNI handle is placed in the single argument slot.
			__args [0] = new JniArgumentValue ((peripheral == null) ? IntPtr.Zero : ((global::Java.Lang.Object) peripheral).Handle);
			// Allocates the Java object for the actual runtime type, given the same argument
			// buffer that is later handed to the constructor call.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, GetType (), __args);
			SetHandle (__r.Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, __args);
			// Keeps the peripheral wrapper reachable until the Java constructor has returned. Its
			// handle must stay valid while the raw pointer sits in the stack-allocated argument
			// buffer.
			global::System.GC.KeepAlive (peripheral);
		}

		/// <summary>
		/// Delegate for Java-to-managed calls of getCalories. The handler below creates it on the
		/// first request and returns the same instance afterward.
		/// </summary>
		static Delegate cb_getCalories;
#pragma warning disable 0169
		/// <summary>
		/// Named in the getter's Register attribute, so the runtime finds it by name when
		/// registering native methods for a managed subclass. JNINativeWrapper wraps n_GetCalories
		/// so that managed exceptions are dealt with before control goes back to Java.
		/// </summary>
		static Delegate GetGetCaloriesHandler ()
		{
			if (cb_getCalories == null)
				cb_getCalories = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCalories);
			return cb_getCalories;
		}

		/// <summary>
		/// Entry point used when Java calls getCalories on an object backed by a managed subclass.
		/// It reads the managed property, so an override in the subclass supplies the value Java
		/// receives.
		/// </summary>
		static IntPtr n_GetCalories (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the JNI reference to the Java object belongs to the
			// calling native frame, and this lookup must not release it.
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Returns a new local reference that Java then owns. A null property value becomes a
			// zero handle, which Java sees as null.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Calories);
		}
#pragma warning restore 0169

		/// <summary>
		/// Delegate for the setCalories callback. It follows the same create-once-then-reuse rule
		/// as the getter's delegate.
		/// </summary>
		static Delegate cb_setCalories_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		/// <summary>
		/// Referenced by name from the setter's Register attribute. The Action signature matches
		/// the JNI environment, the target object and the single BigDecimal argument.
		/// </summary>
		static Delegate GetSetCalories_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setCalories_Ljava_math_BigDecimal_ == null)
				cb_setCalories_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetCalories_Ljava_math_BigDecimal_);
			return cb_setCalories_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Java passes the new value as a raw handle. Both handles are borrowed, and assignment
		/// goes through the managed setter, so a subclass override sees the call.
		/// </summary>
		static void n_SetCalories_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_calories)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// A zero handle produces null here, so a null passed from Java reaches the property as
			// null.
			global::Java.Math.BigDecimal calories = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_calories, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Calories = calories;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getCalories' and count(parameter)=0]"
		public virtual unsafe global::Java.Math.BigDecimal Calories {
			// The first two arguments give the Java method name and JNI signature. The third names
			// the handler method above that supplies the override callback.
			[global::Android.Runtime.Register ("getCalories", "()Ljava/math/BigDecimal;", "GetGetCaloriesHandler")]
			get {
				const string __id = "getCalories.()Ljava/math/BigDecimal;";
				// Calls getCalories virtually through the cached method ID. The returned local
				// reference is taken over by the new BigDecimal wrapper, and a null result from
				// Java comes back as null.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			// Binds setCalories, which takes one BigDecimal and returns void. Its handler name
			// links Java-side overrides to n_SetCalories_Ljava_math_BigDecimal_.
			[global::Android.Runtime.Register ("setCalories", "(Ljava/math/BigDecimal;)V", "GetSetCalories_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setCalories.(Ljava/math/BigDecimal;)V";
				var __args = stackalloc JniArgumentValue [1];
				// A null value is sent as a Java null reference. Any other value sends its
				// wrapper's current handle, which stays owned by that wrapper.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Stops the value's wrapper from being collected, and its reference released,
				// before the Java call has finished using the raw handle.
				global::System.GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Carbohydrates repeats the Calories pattern. It has a cached getter and setter delegate,
		/// static n_ callbacks, and a property that forwards to getCarbohydrates and
		/// setCarbohydrates.
		/// </summary>
		static Delegate cb_getCarbohydrates;
#pragma warning disable 0169
		static Delegate GetGetCarbohydratesHandler ()
		{
			if (cb_getCarbohydrates == null)
				cb_getCarbohydrates = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetCarbohydrates);
			return cb_getCarbohydrates;
		}

		/// <summary>
		/// A Java-side getCarbohydrates call on a managed-subclass instance lands here. The handle
		/// returned is a fresh local reference that Java owns.
		/// </summary>
		static IntPtr n_GetCarbohydrates (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Carbohydrates);
		}
#pragma warning restore 0169

		static Delegate cb_setCarbohydrates_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetCarbohydrates_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setCarbohydrates_Ljava_math_BigDecimal_ == null)
				cb_setCarbohydrates_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetCarbohydrates_Ljava_math_BigDecimal_);
			return cb_setCarbohydrates_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Both incoming handles are borrowed from the JNI frame, so neither wrapper made here
		/// takes ownership of its reference.
		/// </summary>
		static void n_SetCarbohydrates_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_carbohydrates)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal carbohydrates = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_carbohydrates, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Carbohydrates = carbohydrates;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getCarbohydrates' and count(parameter)=0]"
		public virtual unsafe global::Java.Math.BigDecimal Carbohydrates {
			// The name and signature here and in __id below must describe the same Java method.
			// Otherwise the override callback and the managed call would refer to different
			// methods.
			[global::Android.Runtime.Register ("getCarbohydrates", "()Ljava/math/BigDecimal;", "GetGetCarbohydratesHandler")]
			get {
				const string __id = "getCarbohydrates.()Ljava/math/BigDecimal;";
				// Ownership of the returned local reference passes to the wrapper, so no explicit
				// delete is needed in this getter.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setCarbohydrates", "(Ljava/math/BigDecimal;)V", "GetSetCarbohydrates_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setCarbohydrates.(Ljava/math/BigDecimal;)V";
				var __args = stackalloc JniArgumentValue [1];
				// Null maps to a Java null reference, exactly as in the Calories setter.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				global::System.GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Fat uses the same layout of delegate cache, callbacks and forwarding property.
		/// </summary>
		static Delegate cb_getFat;
#pragma warning disable 0169
		static Delegate GetGetFatHandler ()
		{
			if (cb_getFat == null)
				cb_getFat = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFat);
			return cb_getFat;
		}

		static IntPtr n_GetFat (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// A null Fat value becomes a zero handle for Java. Any other value becomes a new local
			// reference.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Fat);
		}
#pragma warning restore 0169

		static Delegate cb_setFat_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetFat_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setFat_Ljava_math_BigDecimal_ == null)
				cb_setFat_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFat_Ljava_math_BigDecimal_);
			return cb_setFat_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Called from Java's setFat on a managed-subclass instance. Assigning through the property
		/// lets a managed override run.
		/// </summary>
		static void n_SetFat_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fat)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal fat = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_fat, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Fat = fat;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getFat' and count(parameter)=0]"
		public virtual unsafe global::Java.Math.BigDecimal Fat {
			// Binds getFat, which has no parameters and returns BigDecimal. GetGetFatHandler
			// supplies the callback used when a subclass overrides Fat.
			[global::Android.Runtime.Register ("getFat", "()Ljava/math/BigDecimal;", "GetGetFatHandler")]
			get {
				const string __id = "getFat.()Ljava/math/BigDecimal;";
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setFat", "(Ljava/math/BigDecimal;)V", "GetSetFat_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setFat.(Ljava/math/BigDecimal;)V";
				var __args = stackalloc JniArgumentValue [1];
				// The managed wrapper's handle is passed as it is, and null becomes a Java null.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				global::System.GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Fiber repeats the pattern. cb_getFiber stays null until the runtime first asks for the
		/// handler.
		/// </summary>
		static Delegate cb_getFiber;
#pragma warning disable 0169
		static Delegate GetGetFiberHandler ()
		{
			if (cb_getFiber == null)
				cb_getFiber = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFiber);
			return cb_getFiber;
		}

		static IntPtr n_GetFiber (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Reads Fiber through the virtual property and hands Java a new local reference to the
			// result.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Fiber);
		}
#pragma warning restore 0169

		static Delegate cb_setFiber_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetFiber_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setFiber_Ljava_math_BigDecimal_ == null)
				cb_setFiber_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetFiber_Ljava_math_BigDecimal_);
			return cb_setFiber_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// The setFiber callback wraps the incoming value without taking ownership, then assigns it
		/// through the managed property.
		/// </summary>
		static void n_SetFiber_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_fiber)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal fiber = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_fiber, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Fiber = fiber;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getFiber' and count(parameter)=0]"
		public virtual unsafe global::Java.Math.BigDecimal Fiber {
			// Binds getFiber. Its handler name must match GetGetFiberHandler exactly for override
			// registration to find it.
			[global::Android.Runtime.Register ("getFiber", "()Ljava/math/BigDecimal;", "GetGetFiberHandler")]
			get {
				const string __id = "getFiber.()Ljava/math/BigDecimal;";
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setFiber", "(Ljava/math/BigDecimal;)V", "GetSetFiber_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setFiber.(Ljava/math/BigDecimal;)V";
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				// Calls setFiber virtually, so a Java subclass override of setFiber is the one
				// that runs.
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				global::System.GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Protein follows the same structure as the other BigDecimal properties.
		/// </summary>
		static Delegate cb_getProtein;
#pragma warning disable 0169
		static Delegate GetGetProteinHandler ()
		{
			if (cb_getProtein == null)
				cb_getProtein = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetProtein);
			return cb_getProtein;
		}

		static IntPtr n_GetProtein (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// A null Protein value comes back to Java as a zero handle.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Protein);
		}
#pragma warning restore 0169

		static Delegate cb_setProtein_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetProtein_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setProtein_Ljava_math_BigDecimal_ == null)
				cb_setProtein_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetProtein_Ljava_math_BigDecimal_);
			return cb_setProtein_Ljava_math_BigDecimal_;
		}

		static void n_SetProtein_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_protein)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The Protein value from Java is wrapped as borrowed. A zero handle gives null.
			global::Java.Math.BigDecimal protein = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_protein, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Protein = protein;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getProtein' and count(parameter)=0]"
		public virtual unsafe global::Java.Math.BigDecimal Protein {
			// Binds getProtein with signature ()Ljava/math/BigDecimal;, which is the same string
			// that appears in __id below.
			[global::Android.Runtime.Register ("getProtein", "()Ljava/math/BigDecimal;", "GetGetProteinHandler")]
			get {
				const string __id = "getProtein.()Ljava/math/BigDecimal;";
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setProtein", "(Ljava/math/BigDecimal;)V", "GetSetProtein_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setProtein.(Ljava/math/BigDecimal;)V";
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps the value alive until setProtein has returned.
				global::System.GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Sodium repeats the BigDecimal property pattern one more time.
		/// </summary>
		static Delegate cb_getSodium;
#pragma warning disable 0169
		static Delegate GetGetSodiumHandler ()
		{
			if (cb_getSodium == null)
				cb_getSodium = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSodium);
			return cb_getSodium;
		}

		static IntPtr n_GetSodium (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Converts the managed Sodium value into a local reference that Java owns.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Sodium);
		}
#pragma warning restore 0169

		static Delegate cb_setSodium_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetSodium_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setSodium_Ljava_math_BigDecimal_ == null)
				cb_setSodium_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetSodium_Ljava_math_BigDecimal_);
			return cb_setSodium_Ljava_math_BigDecimal_;
		}

		static void n_SetSodium_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_sodium)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// The incoming Sodium handle stays owned by the JNI caller. This wrapper only borrows
			// it.
			global::Java.Math.BigDecimal sodium = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_sodium, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Sodium = sodium;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getSodium' and count(parameter)=0]"
		public virtual unsafe global::Java.Math.BigDecimal Sodium {
			// The handler named here links Java overrides of getSodium to n_GetSodium.
			[global::Android.Runtime.Register ("getSodium", "()Ljava/math/BigDecimal;", "GetGetSodiumHandler")]
			get {
				const string __id = "getSodium.()Ljava/math/BigDecimal;";
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setSodium", "(Ljava/math/BigDecimal;)V", "GetSetSodium_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setSodium.(Ljava/math/BigDecimal;)V";
				var __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Holds the value's wrapper until setSodium has finished with its handle.
				global::System.GC.KeepAlive (value);
			}
		}

		/// <summary>
		/// Title differs from the BigDecimal properties. Its values cross JNI as Java strings, and
		/// they are copied to and from managed strings instead of being wrapped as objects.
		/// </summary>
		static Delegate cb_getTitle;
#pragma warning disable 0169
		static Delegate GetGetTitleHandler ()
		{
			if (cb_getTitle == null)
				cb_getTitle = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetTitle);
			return cb_getTitle;
		}

		static IntPtr n_GetTitle (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// NewString builds a Java string from the managed value and returns a local reference
			// that Java takes over. A null title gives a zero handle.
			return global::Android.Runtime.JNIEnv.NewString (__this.Title);
		}
#pragma warning restore 0169

		static Delegate cb_setTitle_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSetTitle_Ljava_lang_String_Handler ()
		{
			if (cb_setTitle_Ljava_lang_String_ == null)
				cb_setTitle_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetTitle_Ljava_lang_String_);
			return cb_setTitle_Ljava_lang_String_;
		}

		/// <summary>
		/// The setTitle callback copies the incoming Java string before assigning it, so the
		/// managed property never holds the raw handle.
		/// </summary>
		static void n_SetTitle_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_title)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Copies the Java string into a managed string without releasing the caller's
			// reference. A zero handle gives null.
			string title = global::Android.Runtime.JNIEnv.GetString (native_title, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Title = title;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getTitle' and count(parameter)=0]"
		public virtual unsafe string Title {
			// Binds getTitle, which returns java.lang.String. GetGetTitleHandler supplies the
			// callback used for overrides.
			[global::Android.Runtime.Register ("getTitle", "()Ljava/lang/String;", "GetGetTitleHandler")]
			get {
				const string __id = "getTitle.()Ljava/lang/String;";
				// GetString copies the returned Java string and, because of TransferLocalRef,
				// deletes the local reference afterward, so no reference is left behind. A null
				// result comes back as null.
				return global::Android.Runtime.JNIEnv.GetString (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			// Binds setTitle with a String parameter. Its handler converts incoming Java strings
			// for managed overrides.
			[global::Android.Runtime.Register ("setTitle", "(Ljava/lang/String;)V", "GetSetTitle_Ljava_lang_String_Handler")]
			set {
				const string __id = "setTitle.(Ljava/lang/String;)V";
				// Unlike the BigDecimal setters, this method creates a new Java string, so it owns
				// that local reference and must free it. A null value yields a zero handle, which
				// is passed as a Java null.
				IntPtr native_value = global::Android.Runtime.JNIEnv.NewString (value);
				try {
					var __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_value);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// Runs even if the Java call throws, so the temporary string reference is
					// always released. GC.KeepAlive is not needed because no managed wrapper's
					// handle is borrowed here.
					global::Android.Runtime.JNIEnv.DeleteLocalRef (native_value);
				}
			}
		}

		/// <summary>
		/// Water is the last BigDecimal property and follows the same cached-delegate and
		/// forwarding pattern.
		/// </summary>
		static Delegate cb_getWater;
#pragma warning disable 0169
		static Delegate GetGetWaterHandler ()
		{
			if (cb_getWater == null)
				cb_getWater = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetWater);
			return cb_getWater;
		}

		static IntPtr n_GetWater (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			// Returns the managed Water value to Java as a new local reference, or as a zero
			// handle when it is null.
			return global::Android.Runtime.JNIEnv.ToLocalJniHandle (__this.Water);
		}
#pragma warning restore 0169

		static Delegate cb_setWater_Ljava_math_BigDecimal_;
#pragma warning disable 0169
		static Delegate GetSetWater_Ljava_math_BigDecimal_Handler ()
		{
			if (cb_setWater_Ljava_math_BigDecimal_ == null)
				cb_setWater_Ljava_math_BigDecimal_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetWater_Ljava_math_BigDecimal_);
			return cb_setWater_Ljava_math_BigDecimal_;
		}

		/// <summary>
		/// Entry point for Java calls of setWater on managed-subclass instances. It routes through
		/// the property so overrides apply.
		/// </summary>
		static void n_SetWater_Ljava_math_BigDecimal_ (IntPtr jnienv, IntPtr native__this, IntPtr native_water)
		{
			global::TalreDex.Android.Record.Nutrition __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Nutrition> (jnienv, native__this, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			global::Java.Math.BigDecimal water = global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (native_water, global::Android.Runtime.JniHandleOwnership.DoNotTransfer);
			__this.Water = water;
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Nutrition']/method[@name='getWater' and count(parameter)=0]"
		public virtual unsafe global::Java.Math.BigDecimal Water {
			// Binds getWater. Both the handler name and the signature must stay in step with __id
			// below.
			[global::Android.Runtime.Register ("getWater", "()Ljava/math/BigDecimal;", "GetGetWaterHandler")]
			get {
				const string __id = "getWater.()Ljava/math/BigDecimal;";
				// The wrapper takes over the returned local reference, and a null result from Java
				// becomes null.
				return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (_members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null).Handle, global::Android.Runtime.JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setWater", "(Ljava/math/BigDecimal;)V", "GetSetWater_Ljava_math_BigDecimal_Handler")]
			set {
				const string __id = "setWater.(Ljava/math/BigDecimal;)V";
				var __args = stackalloc JniArgumentValue [1];
				// A null value becomes a Java null. Any other value sends the wrapper's handle
				// without transferring ownership.
				__args [0] = new JniArgumentValue ((value == null) ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps the value reachable until setWater has returned, so its handle cannot be
				// released during the call.
				global::System.GC.KeepAlive (value);
			}
		}

	}
}

/*
 * Wraps one Java class and three Java enums nested in it so that managed code can use them through
 * JNI. Each wrapper type keeps its own JniPeerMembers table, keyed by the Java class name. Every
 * property and method finds a Java member in that table by a name-plus-signature string and runs
 * it on the Java side. Enum constants are read as static fields, Convert runs on the constant it
 * is called on, and ValueOf and Values call the enum's static methods. Each returned local
 * reference is handed to a managed wrapper or array through TransferLocalRef.
 */
using Android.Runtime;
using Java.Interop;
using System;
namespace TalreDex.Android.Record {
	[global::Android.Runtime.Register ("com/caldara/mobile/record/Unit", DoNotGenerateAcw=true)]
	public class Unit : global::Java.Lang.Object {
		/// <summary>
		/// Binds this wrapper to its Java class name. The class handle, the threshold class and any
		/// later member lookup for Unit all come from this one static table.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Unit", typeof (Unit));

		/// <summary>
		/// Returns the class handle held by _members' JniPeerType rather than a new reference, so
		/// callers should not delete it.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		/// <summary>
		/// The base Java.Lang.Object uses this table for instance-method calls made through the
		/// wrapper.
		/// </summary>
		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// Together with ThresholdType, this marks where the managed type meets its Java class, and
		/// the base class uses it when it dispatches calls for subclasses.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps a Java object that already exists, and transfer decides whether this wrapper takes
		/// over the given reference.
		/// </summary>
		protected Unit (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe Unit () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The JNI signature of the Java no-argument constructor, used as the lookup key in
			// both creation steps below.
			const string __id = "()V";

			// If a handle was already set before this body runs, a Java object exists already, so
			// creating a second one is skipped.
			if (((global::Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// Passes the runtime type rather than typeof(Unit), so a managed subclass is created
			// with the Java class that matches it.
			var __r = _members.InstanceMethods.StartCreateInstance (__id, ((object) this).GetType (), null);
			// The handle must be set before FinishCreateInstance runs, because that step acts on
			// this wrapper, and TransferLocalRef makes the wrapper own the new reference.
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance (__id, this, null);
		}

		/// <summary>
		/// Managed view of a Java enum, sealed and with an internal constructor, so instances come
		/// only from Java through the constant getters, ValueOf, Values or Convert results.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Unit$Glucose", DoNotGenerateAcw=true)]
		public sealed class Glucose : global::Java.Lang.Enum {

			[global::Android.Runtime.Register ("KGL")]
			public static Unit.Glucose Kgl {
				get {
					// The lookup key is the Java field name joined to its JNI type descriptor.
					// Both must match the Java declaration, or the lookup fails at run time.
					const string __id = "KGL.Lcom/caldara/mobile/record/Unit$Glucose;";
					// Reads the static field from Java on every call, so nothing is cached on the
					// managed side.
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Glucose> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("MGDL")]
			public static Unit.Glucose Mgdl {
				get {
					const string __id = "MGDL.Lcom/caldara/mobile/record/Unit$Glucose;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Glucose> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("MMOLL")]
			public static Unit.Glucose Mmoll {
				get {
					const string __id = "MMOLL.Lcom/caldara/mobile/record/Unit$Glucose;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Glucose> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("MOLL")]
			public static Unit.Glucose Moll {
				get {
					const string __id = "MOLL.Lcom/caldara/mobile/record/Unit$Glucose;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Glucose> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Hides Unit._members, so this type's field and method lookups go to the nested Java
			/// class and not to the outer one.
			/// </summary>
			internal static new readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Unit$Glucose", typeof (Glucose));

			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used by GetObject when it wraps a Java enum constant that comes back from a JNI
			/// call.
			/// </summary>
			internal Glucose (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Runs the Java convert method on the constant it is called on. For example,
			/// Kgl.Convert(x, Mgdl) passes the handles of x and Mgdl to convert on the Java KGL
			/// object and wraps the BigDecimal it returns.
			/// </summary>
			[global::Android.Runtime.Register ("convert", "(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Glucose;)Ljava/math/BigDecimal;", "")]
			public unsafe global::Java.Math.BigDecimal Convert (global::Java.Math.BigDecimal glucose, global::TalreDex.Android.Record.Unit.Glucose to)
			{
				const string __id = "convert.(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Glucose;)Ljava/math/BigDecimal;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// A null argument reaches Java as a null reference, and what convert does with
					// it is decided on the Java side.
					__args [0] = new JniArgumentValue ((glucose == null) ? IntPtr.Zero : ((global::Java.Lang.Object) glucose).Handle);
					__args [1] = new JniArgumentValue ((to == null) ? IntPtr.Zero : ((global::Java.Lang.Object) to).Handle);
					// Dispatches virtually on this Java object, so a body declared on the
					// constant's own class runs if it has one.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps both arguments alive until the call returns, so their Java references
					// cannot be released while Java still uses the raw handles.
					GC.KeepAlive (glucose);
					GC.KeepAlive (to);
				}
			}

			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Unit$Glucose;", "")]
			public static unsafe global::TalreDex.Android.Record.Unit.Glucose ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Unit$Glucose;";
				// Makes a Java string local reference from name, which must be deleted by hand.
				IntPtr native_name = JNIEnv.NewString (name);
				// Java's static valueOf on an enum throws for a name that matches no constant
				// exactly, and the finally block still deletes the string reference in that case.
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<Unit.Glucose> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			[global::Android.Runtime.Register ("values", "()[Lcom/caldara/mobile/record/Unit$Glucose;", "")]
			public static unsafe global::TalreDex.Android.Record.Unit.Glucose[] Values ()
			{
				const string __id = "values.()[Lcom/caldara/mobile/record/Unit$Glucose;";
				// Java's values() returns a new array on each call. GetArray copies its elements
				// into wrappers and takes ownership of the array reference, so changing the
				// managed array does not touch the Java enum.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::TalreDex.Android.Record.Unit.Glucose[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.Unit.Glucose));
			}
		}

		/// <summary>
		/// Same shape as Glucose, but bound to its own nested Java enum through its own _members.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Unit$Temperature", DoNotGenerateAcw=true)]
		public sealed class Temperature : global::Java.Lang.Enum {


			[global::Android.Runtime.Register ("Celsius")]
			public static Unit.Temperature Celsius {
				get {
					// The key joins the field name to the Temperature type descriptor, so a rename
					// on the Java side breaks this lookup at run time.
					const string __id = "Celsius.Lcom/caldara/mobile/record/Unit$Temperature;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Temperature> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("Fahrenheit")]
			public static Unit.Temperature Fahrenheit {
				get {
					const string __id = "Fahrenheit.Lcom/caldara/mobile/record/Unit$Temperature;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Temperature> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Hides Unit._members for the same reason as in Glucose, so lookups go to the
			/// Temperature Java class.
			/// </summary>
			internal static new readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Unit$Temperature", typeof (Temperature));

			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			internal Temperature (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Calls convert on this constant and returns the Java result wrapped as a BigDecimal,
			/// which may be null when Java returns null.
			/// </summary>
			[global::Android.Runtime.Register ("convert", "(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Temperature;)Ljava/math/BigDecimal;", "")]
			public unsafe global::Java.Math.BigDecimal Convert (global::Java.Math.BigDecimal temperature, global::TalreDex.Android.Record.Unit.Temperature to)
			{
				const string __id = "convert.(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Temperature;)Ljava/math/BigDecimal;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					__args [0] = new JniArgumentValue ((temperature == null) ? IntPtr.Zero : ((global::Java.Lang.Object) temperature).Handle);
					__args [1] = new JniArgumentValue ((to == null) ? IntPtr.Zero : ((global::Java.Lang.Object) to).Handle);
					// The call must target this instance, because convert is an instance method on
					// the Java enum.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps the argument wrappers reachable until Java has finished with their
					// handles.
					GC.KeepAlive (temperature);
					GC.KeepAlive (to);
				}
			}

			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Unit$Temperature;", "")]
			public static unsafe global::TalreDex.Android.Record.Unit.Temperature ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Unit$Temperature;";
				// The Java string is released in the finally block, even when valueOf throws for
				// an unknown name.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<Unit.Temperature> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			[global::Android.Runtime.Register ("values", "()[Lcom/caldara/mobile/record/Unit$Temperature;", "")]
			public static unsafe global::TalreDex.Android.Record.Unit.Temperature[] Values ()
			{
				const string __id = "values.()[Lcom/caldara/mobile/record/Unit$Temperature;";
				// No arguments are passed, so null stands for the empty argument list.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::TalreDex.Android.Record.Unit.Temperature[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.Unit.Temperature));
			}
		}

		/// <summary>
		/// Same shape as the other nested enums, bound to its own Java class.
		/// </summary>
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Unit$Weight", DoNotGenerateAcw=true)]
		public sealed class Weight : global::Java.Lang.Enum {

			[global::Android.Runtime.Register ("Kilograms")]
			public static Unit.Weight Kilograms {
				get {
					// The field name and descriptor must both match the Java constant, or the
					// lookup fails when the getter runs.
					const string __id = "Kilograms.Lcom/caldara/mobile/record/Unit$Weight;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Weight> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("Pounds")]
			public static Unit.Weight Pounds {
				get {
					const string __id = "Pounds.Lcom/caldara/mobile/record/Unit$Weight;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Weight> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			[global::Android.Runtime.Register ("Stones")]
			public static Unit.Weight Stones {
				get {
					const string __id = "Stones.Lcom/caldara/mobile/record/Unit$Weight;";
					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<Unit.Weight> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			/// <summary>
			/// Hides Unit._members so lookups go to the Weight Java class.
			/// </summary>
			internal static new readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Unit$Weight", typeof (Weight));

			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			internal Weight (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Calls convert on this constant. For example, Kilograms.Convert(w, Pounds) passes w
			/// and Pounds to the Java KILOGRAMS object's convert.
			/// </summary>
			[global::Android.Runtime.Register ("convert", "(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Weight;)Ljava/math/BigDecimal;", "")]
			public unsafe global::Java.Math.BigDecimal Convert (global::Java.Math.BigDecimal weight, global::TalreDex.Android.Record.Unit.Weight to)
			{
				const string __id = "convert.(Ljava/math/BigDecimal;Lcom/caldara/mobile/record/Unit$Weight;)Ljava/math/BigDecimal;";
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [2];
					// A null managed argument becomes IntPtr.Zero, which Java sees as null.
					__args [0] = new JniArgumentValue ((weight == null) ? IntPtr.Zero : ((global::Java.Lang.Object) weight).Handle);
					__args [1] = new JniArgumentValue ((to == null) ? IntPtr.Zero : ((global::Java.Lang.Object) to).Handle);
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, __args);
					return global::Java.Lang.Object.GetObject<global::Java.Math.BigDecimal> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					// Keeps both arguments from being collected before the JNI call has returned.
					GC.KeepAlive (weight);
					GC.KeepAlive (to);
				}
			}

			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/record/Unit$Weight;", "")]
			public static unsafe global::TalreDex.Android.Record.Unit.Weight ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/record/Unit$Weight;";
				// The local string reference is owned here and deleted in the finally block below.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					return global::Java.Lang.Object.GetObject<Unit.Weight> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			[global::Android.Runtime.Register ("values", "()[Lcom/caldara/mobile/record/Unit$Weight;", "")]
			public static unsafe global::TalreDex.Android.Record.Unit.Weight[] Values ()
			{
				const string __id = "values.()[Lcom/caldara/mobile/record/Unit$Weight;";
				// Each call asks Java for a new array of the constants and wraps every element.
				var __rm = _members.StaticMethods.InvokeObjectMethod (__id, null);
				return (global::TalreDex.Android.Record.Unit.Weight[]) JNIEnv.GetArray (__rm.Handle, JniHandleOwnership.TransferLocalRef, typeof (global::TalreDex.Android.Record.Unit.Weight));
			}
		}
	}
}

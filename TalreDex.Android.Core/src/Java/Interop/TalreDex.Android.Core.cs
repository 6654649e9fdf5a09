/*
 * Connects Java classes to managed wrapper types over JNI for an Android app. __TypeRegistrations
 * gives the type manager three package prefixes, each paired with a lookup callback; each callback
 * builds a table of 'javaClass:ManagedType' strings on first use and resolves a class name through
 * it. The other classes wrap Java classes. Each keeps a static JniPeerMembers keyed by its JNI
 * class name. Its constructors, methods and fields put arguments into JniArgumentValue slots, call
 * through that member table, and turn returned local references back into managed objects.
 * NotificationParams also exposes native callbacks so Java can reach overridable getters on
 * managed subclasses.
 */
using System;

using Android.Runtime;
using Java.Interop;

namespace Java.Interop {
	/// <summary>
	/// Holds the per-package lookup tables. The callbacks below are known to the type manager only
	/// after RegisterPackages has handed them over.
	/// </summary>
	internal class __TypeRegistrations {

		public static void RegisterPackages ()
		{
			// The prefix array and the converter array are paired by index: the first prefix is
			// served by the first callback, and so on. Reordering one array without the other
			// would send lookups to the wrong table.
			global::Android.Runtime.TypeManager.RegisterPackages (
				new[]{
					"com/caldara/common",
					"com/caldara/mobile",
					"com/caldara/mobile/record"
				},
				new Converter<string, Type>[] {
					lookup_com_caldara_common_package,
					lookup_com_talredex_package,
					lookup_com_talredex_record_package
				}
			);
		}

		/// <summary>
		/// This method is invoked by JNIEnv.CreateInstance() to resolve the applicable managed type to use
		/// for a given JNI class prior to creating a new instance. The method should return the managed 
		/// type corresponding to the supplied JNI class.
		/// </summary>
		static Type Lookup (string[] mappings, string javaType)
		{
			// p is the managed type name from the entry whose Java side equals javaType. A null p
			// means no entry matched, and the method returns null instead of calling Type.GetType.
			var p = TypeManager.LookupTypeMapping (mappings, javaType);
			return p == null ? null : Type.GetType (p);
		}

		/// <summary>
		/// Null until the callback below first runs; after that the same table is reused for every
		/// lookup in this package.
		/// </summary>
		static string[] package_com_caldara_common_mappings;

		static Type lookup_com_caldara_common_package (string klass)
		{
			// The table is allocated only the first time a class in this package is looked up.
			// Each entry joins a JNI class name, where '$' marks a nested Java class, to a managed
			// name, where '/' marks the nested type. For example, 'DateHelper$PosixTimezoneFormat'
			// pairs with 'DateHelper/PosixTimezoneFormat'.
			if (package_com_caldara_common_mappings == null)
				package_com_caldara_common_mappings = new string[]{
					"com/caldara/common/BitmapUtil:TalreDex.Android.Common.BitmapUtil",
					"com/caldara/common/ByteUtil:TalreDex.Android.Common.ByteUtil",
					"com/caldara/common/DateHelper:TalreDex.Android.Common.DateHelper",
					"com/caldara/common/DateHelper$PosixTimezoneFormat:TalreDex.Android.Common.DateHelper/PosixTimezoneFormat",
					"com/caldara/common/DateHelper$TestLocalDateFormatter:TalreDex.Android.Common.DateHelper/TestLocalDateFormatter",
					"com/caldara/common/GsonUtil:TalreDex.Android.Common.GsonUtil",
					"com/caldara/common/IntentHelper:TalreDex.Android.Common.IntentHelper",
					"com/caldara/common/IOHelper:TalreDex.Android.Common.IOHelper",
					"com/caldara/common/Log:TalreDex.Android.Common.Log",
				};
			// Returns null for a class with no entry here.
			return Lookup (package_com_caldara_common_mappings, klass);
		}

		static string[] package_com_talredex_mappings;

		static Type lookup_com_talredex_package (string klass)
		{
			// Lookups match the full string pair, so a managed name does not have to repeat the
			// Java simple name; the last entry is an example.
			if (package_com_talredex_mappings == null)
				package_com_talredex_mappings = new string[]{
					"com/caldara/mobile/BuildConfig:TalreDex.Android.BuildConfig",
					"com/caldara/mobile/ErrorResponse:TalreDex.Android.ErrorResponse",
					"com/caldara/mobile/InvalidUserException:TalreDex.Android.InvalidUserException",
					"com/caldara/mobile/MediaWorker:TalreDex.Android.MediaWorker",
					"com/caldara/mobile/NotificationParams:TalreDex.Android.NotificationParams",
					"com/caldara/mobile/Peripheral:TalreDex.Android.Peripheral",
					"com/caldara/mobile/Peripheral$ConnectionType:TalreDex.Android.Peripheral/ConnectionType",
					"com/caldara/mobile/Peripheral$PeripheralType:TalreDex.Android.Peripheral/PeripheralType",
					"com/caldara/mobile/PeripheralFactory:TalreDex.Android.PeripheralFactory",
					"com/caldara/mobile/RecordWorker:TalreDex.Android.RecordWorker",
					"com/caldara/mobile/Session:TalreDex.Android.Session",
					"com/caldara/mobile/User:TalreDex.Android.User",
					"com/caldara/mobile/TalreDex:TalreDex.Android.Caldara",
				};
			return Lookup (package_com_talredex_mappings, klass);
		}

		static string[] package_com_talredex_record_mappings;

		static Type lookup_com_talredex_record_package (string klass)
		{
			// The Java Record class and its nested types map to managed BaseRecord. For example,
			// 'Record$RecordType' resolves to 'BaseRecord/RecordType'.
			if (package_com_talredex_record_mappings == null)
				package_com_talredex_record_mappings = new string[]{
					"com/caldara/mobile/record/Biometrics:TalreDex.Android.Record.Biometrics",
					"com/caldara/mobile/record/Diabetes:TalreDex.Android.Record.Diabetes",
					"com/caldara/mobile/record/Diabetes$Event:TalreDex.Android.Record.Diabetes/Event",
					"com/caldara/mobile/record/Diabetes$MealRelationship:TalreDex.Android.Record.Diabetes/MealRelationship",
					"com/caldara/mobile/record/Diabetes$OutOfRange:TalreDex.Android.Record.Diabetes/OutOfRange",
					"com/caldara/mobile/record/Fitness:TalreDex.Android.Record.Fitness",
					"com/caldara/mobile/record/Intraday:TalreDex.Android.Record.Intraday",
					"com/caldara/mobile/record/Intraday$DataPoint:TalreDex.Android.Record.Intraday/DataPoint",
					"com/caldara/mobile/record/Intraday$IntradayDevice:TalreDex.Android.Record.Intraday/IntradayDevice",
					"com/caldara/mobile/record/Intraday$IntradayRange:TalreDex.Android.Record.Intraday/IntradayRange",
					"com/caldara/mobile/record/LocalDate:TalreDex.Android.Record.LocalDate",
					"com/caldara/mobile/record/Media:TalreDex.Android.Record.Media",
					"com/caldara/mobile/record/Nutrition:TalreDex.Android.Record.Nutrition",
					"com/caldara/mobile/record/Record:TalreDex.Android.Record.BaseRecord",
					"com/caldara/mobile/record/Record$ExtrasKey:TalreDex.Android.Record.BaseRecord/ExtrasKey",
					"com/caldara/mobile/record/Record$Measurement:TalreDex.Android.Record.BaseRecord/Measurement",
					"com/caldara/mobile/record/Record$RecordType:TalreDex.Android.Record.BaseRecord/RecordType",
					"com/caldara/mobile/record/Routine:TalreDex.Android.Record.Routine",
					"com/caldara/mobile/record/Sleep:TalreDex.Android.Record.Sleep",
					"com/caldara/mobile/record/Sleep$Stage:TalreDex.Android.Record.Sleep/Stage",
					"com/caldara/mobile/record/Unit:TalreDex.Android.Record.Unit",
					"com/caldara/mobile/record/Unit$Glucose:TalreDex.Android.Record.Unit/Glucose",
					"com/caldara/mobile/record/Unit$Temperature:TalreDex.Android.Record.Unit/Temperature",
					"com/caldara/mobile/record/Unit$Weight:TalreDex.Android.Record.Unit/Weight",
					"com/caldara/mobile/record/Weight:TalreDex.Android.Record.Weight",
				};
			return Lookup (package_com_talredex_record_mappings, klass);
		}
	}
}

namespace Com.TalreDex.Auth {
	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.auth']/class[@name='PackageAccess']"
	[global::Android.Runtime.Register ("com/caldara/mobile/auth/PackageAccess", DoNotGenerateAcw=true)]
	public class PackageAccess : global::Java.Lang.Object {


		/// <summary>
		/// Per-class JNI member cache keyed by the Java class name. Every call below finds its
		/// method or field through it by a 'name.signature' string.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/auth/PackageAccess", typeof (PackageAccess));

		internal static new IntPtr class_ref {
			get {
				// Handle of the Java class object, taken from _members. The 'new' hides the base
				// class's class_ref, so this type's own class is returned.
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// With ThresholdType, reports the Java class and managed type this wrapper is bound to,
		/// read from the same _members cache.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Wraps an existing Java object. transfer says whether this wrapper takes over the given
		/// reference (TransferLocalRef) or leaves it with the caller (DoNotTransfer).
		/// </summary>
		protected PackageAccess (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PackageAccess () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java object already backs this instance, so returning here
			// avoids creating a second one.
			if (Handle != IntPtr.Zero)
				return;

			JniObjectReference o;
			// StartCreateInstance obtains a Java object for this object's runtime type. SetHandle
			// then adopts its local reference, and FinishCreateInstance completes construction
			// with the '()V' constructor. FinishCreateInstance receives this, so it must come
			// after SetHandle.
			o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		[global::Android.Runtime.Register ("hasAccess", "(Lcom/caldara/mobile/auth/PackageAccess$Feature;)Z", "")]
		public static unsafe bool HasAccess (global::Com.TalreDex.Auth.PackageAccess.Feature feature)
		{
			// __id is the Java method name and its JNI signature: one Feature argument and a Z
			// (boolean) result.
			const string __id = "hasAccess.(Lcom/caldara/mobile/auth/PackageAccess$Feature;)Z";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null feature is passed to Java as a null reference (IntPtr.Zero); what happens
				// next is decided by the Java method.
				__args [0] = new JniArgumentValue ((feature == null) ? IntPtr.Zero : ((global::Java.Lang.Object) feature).Handle);
				var __rm = _members.StaticMethods.InvokeBooleanMethod (__id, __args);
				return __rm;
			} finally {
				// Keeps feature reachable until the call has returned, so its Java object stays
				// alive while the raw handle is in use.
				GC.KeepAlive (feature);
			}
		}

		[global::Android.Runtime.Register ("init", "(Landroid/content/Context;)V", "")]
		public static unsafe void Init (global::Android.Content.Context context)
		{
			// Static call with a single Context argument and a V (void) return; context is kept
			// alive in the finally block in the same way.
			const string __id = "init.(Landroid/content/Context;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((context == null) ? IntPtr.Zero : ((global::Java.Lang.Object) context).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (context);
			}
		}

		[global::Android.Runtime.Register ("throwAccessException", "(Lcom/caldara/mobile/auth/PackageAccess$Feature;)V", "")]
		public static unsafe void ThrowAccessException (global::Com.TalreDex.Auth.PackageAccess.Feature feature)
		{
			// Same one-argument static call pattern as HasAccess, but it returns nothing.
			const string __id = "throwAccessException.(Lcom/caldara/mobile/auth/PackageAccess$Feature;)V";
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue ((feature == null) ? IntPtr.Zero : ((global::Java.Lang.Object) feature).Handle);
				_members.StaticMethods.InvokeVoidMethod (__id, __args);
			} finally {
				GC.KeepAlive (feature);
			}
		}

		// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.auth']/class[@name='PackageAccess']/enum[@name='Feature']"
		[global::Android.Runtime.Register ("com/caldara/mobile/auth/PackageAccess$Feature", DoNotGenerateAcw=true)]
		public sealed class Feature : global::Java.Lang.Enum {

			[global::Android.Runtime.Register ("valueOf", "(Ljava/lang/String;)Lcom/caldara/mobile/auth/PackageAccess$Feature;", "")]
			public static unsafe global::Com.TalreDex.Auth.PackageAccess.Feature ValueOf (string name)
			{
				const string __id = "valueOf.(Ljava/lang/String;)Lcom/caldara/mobile/auth/PackageAccess$Feature;";
				// NewString creates a local Java string that this method owns. The finally block
				// deletes it whether or not valueOf succeeds.
				IntPtr native_name = JNIEnv.NewString (name);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_name);
					var __rm = _members.StaticMethods.InvokeObjectMethod (__id, __args);
					// GetObject takes over the returned local reference and gives back the managed
					// Feature peer for that constant.
					return global::Java.Lang.Object.GetObject<global::Com.TalreDex.Auth.PackageAccess.Feature> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
					JNIEnv.DeleteLocalRef (native_name);
				}
			}

			[global::Android.Runtime.Register ("values", "()[Lcom/caldara/mobile/auth/PackageAccess$Feature;", "")]
			public static unsafe global::Com.TalreDex.Auth.PackageAccess.Feature[] Values ()
			{
				const string __id = "values.()[Lcom/caldara/mobile/auth/PackageAccess$Feature;";
				try {
					// values() returns a Java array. GetArray converts it into a managed Feature[]
					// and takes over the array's local reference.
					return (global::Com.TalreDex.Auth.PackageAccess.Feature[]) JNIEnv.GetArray (_members.StaticMethods.InvokeObjectMethod (__id, null).Handle, JniHandleOwnership.TransferLocalRef, typeof (global::Com.TalreDex.Auth.PackageAccess.Feature));
				} finally {
				}
			}

			/// <summary>
			/// Hides the outer class's _members, so the nested enum looks up its own Java class
			/// rather than PackageAccess.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/auth/PackageAccess$Feature", typeof (Feature));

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
			/// Only wraps existing Java constants. Instances come from the static properties,
			/// ValueOf or Values.
			/// </summary>
			internal Feature (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.auth']/class[@name='PackageAccess']/enum[@name='Feature']/field[@name='AGGREGATOR']"
			[Register ("AGGREGATOR")]
			public static global::Com.TalreDex.Auth.PackageAccess.Feature Aggregator {
				get {
					// Each read fetches the static field again and wraps the result; GetObject
					// takes over the local reference.
					const string __id = "AGGREGATOR.Lcom/caldara/mobile/auth/PackageAccess$Feature;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.TalreDex.Auth.PackageAccess.Feature> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.auth']/class[@name='PackageAccess']/enum[@name='Feature']/field[@name='BLE']"
			[Register ("BLE")]
			public static global::Com.TalreDex.Auth.PackageAccess.Feature Ble {
				get {
					// Same field-read pattern as Aggregator, for the BLE constant.
					const string __id = "BLE.Lcom/caldara/mobile/auth/PackageAccess$Feature;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.TalreDex.Auth.PackageAccess.Feature> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}

			// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.auth']/class[@name='PackageAccess']/enum[@name='Feature']/field[@name='OCR']"
			[Register ("OCR")]
			public static global::Com.TalreDex.Auth.PackageAccess.Feature Ocr {
				get {
					// Same field-read pattern, for the OCR constant.
					const string __id = "OCR.Lcom/caldara/mobile/auth/PackageAccess$Feature;";

					var __v = _members.StaticFields.GetObjectValue (__id);
					return global::Java.Lang.Object.GetObject<global::Com.TalreDex.Auth.PackageAccess.Feature> (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
			// Metadata.xml XPath field reference: path="/api/package[@name='com.caldara.mobile.auth']/class[@name='PackageAccess']/enum[@name='Feature']/field[@name='name']"
			[Register ("name")]
			public string Name {
				get {
					// Reads this constant's instance field 'name' and converts the Java string to
					// a managed string, releasing the local reference.
					const string __id = "name.Ljava/lang/String;";

					var __v = _members.InstanceFields.GetObjectValue (__id, this);
					return JNIEnv.GetString (__v.Handle, JniHandleOwnership.TransferLocalRef);
				}
				set {
					const string __id = "name.Ljava/lang/String;";

					// Creates a Java string from value and stores it in the field. The local
					// reference is deleted afterwards, since the field keeps its own reference to
					// the string.
					IntPtr native_value = JNIEnv.NewString (value);
					try {
						_members.InstanceFields.SetValue (__id, this, new JniObjectReference (native_value));
					} finally {
						JNIEnv.DeleteLocalRef (native_value);
					}
				}
			}
		}
	}
}

namespace Com.TalreDex.Auth {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.auth']/class[@name='PackageAccessException']"
	[global::Android.Runtime.Register ("com/caldara/mobile/auth/PackageAccessException", DoNotGenerateAcw=true)]
	public sealed class PackageAccessException : global::Java.Lang.RuntimeException {


		/// <summary>
		/// Member cache for the exception class; the constructors below use it to choose a Java
		/// constructor by signature.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/auth/PackageAccessException", typeof (PackageAccessException));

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

		internal PackageAccessException (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe PackageAccessException () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Skips creation when a Java exception object already backs this instance.
			if (Handle != IntPtr.Zero)
				return;

			JniObjectReference o;
			o = _members.InstanceMethods.StartCreateInstance ("()V", ((object) this).GetType (), null);
			SetHandle (o.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;)V", "")]
		public unsafe PackageAccessException (string message) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// The message string is a local reference owned here and deleted in finally, after
			// both creation phases have read it.
			IntPtr native_message = JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				__args [0] = new JniArgumentValue (native_message);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_message);
			}
		}

		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Ljava/lang/Throwable;)V", "")]
		public unsafe PackageAccessException (string message, global::Java.Lang.Throwable cause) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_message = JNIEnv.NewString (message);
			try {
				JniArgumentValue* __args = stackalloc JniArgumentValue [2];
				__args [0] = new JniArgumentValue (native_message);
				// A null cause is sent as a null Java Throwable reference.
				__args [1] = new JniArgumentValue ((cause == null) ? IntPtr.Zero : cause.Handle);
				var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/Throwable;)V", ((object) this).GetType (), __args);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/Throwable;)V", this, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_message);
			}
		}

		[global::Android.Runtime.Register (".ctor", "(Ljava/lang/Throwable;)V", "")]
		public unsafe PackageAccessException (global::Java.Lang.Throwable cause) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			// No Java string is created here, so there is nothing to release and no try/finally.
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			__args [0] = new JniArgumentValue ((cause == null) ? IntPtr.Zero : cause.Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/Throwable;)V", ((object) this).GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/Throwable;)V", this, __args);
		}
	}
}

namespace TalreDex.Android {

	// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile']/class[@name='NotificationParams']"
	[global::Android.Runtime.Register ("com/caldara/mobile/NotificationParams", DoNotGenerateAcw=true)]
	public class NotificationParams : global::Java.Lang.Object {
		/// <summary>
		/// Cache the native callback delegates. Each is created once, on first request, by its
		/// handler method below, and then reused.
		/// </summary>
		static Delegate cb_getId;
		static Delegate cb_getNotification;

		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/NotificationParams", typeof (NotificationParams));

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

		protected NotificationParams (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		[global::Android.Runtime.Register (".ctor", "(ILandroid/app/Notification;)V", "")]
		public unsafe NotificationParams (int id, global::Android.App.Notification notification) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			JniArgumentValue* __args = stackalloc JniArgumentValue [2];
			// id goes as a Java int (I) and notification as an object reference, in the order set
			// by the constructor signature.
			__args [0] = new JniArgumentValue (id);
			__args [1] = new JniArgumentValue ((notification == null) ? IntPtr.Zero : ((global::Java.Lang.Object) notification).Handle);
			var __r = _members.InstanceMethods.StartCreateInstance ("(ILandroid/app/Notification;)V", GetType (), __args);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("(ILandroid/app/Notification;)V", this, __args);
			// Keeps notification reachable until the Java constructor has consumed its handle.
			GC.KeepAlive (notification);
		}

#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on Id's getter. It wraps n_GetId so that Java calls to
		/// getId can reach managed code.
		/// </summary>
		static Delegate GetGetIdHandler ()
		{
			if (cb_getId == null)
				cb_getId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetId);
			return cb_getId;
		}

		/// <summary>
		/// Finds the managed peer for the Java object without taking ownership (DoNotTransfer),
		/// then reads the virtual Id, so an override in a managed subclass supplies the answer.
		/// </summary>
		static int n_GetId (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.NotificationParams __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.NotificationParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.Id;
		}
#pragma warning restore 0169

#pragma warning disable 0169
		/// <summary>
		/// Same caching pattern as GetGetIdHandler, for the getNotification callback.
		/// </summary>
		static Delegate GetGetNotificationHandler ()
		{
			if (cb_getNotification == null)
				cb_getNotification = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetNotification);
			return cb_getNotification;
		}

		static IntPtr n_GetNotification (IntPtr jnienv, IntPtr native__this)
		{
			global::TalreDex.Android.NotificationParams __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.NotificationParams> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle returns a new local reference to the Notification's Java object,
			// which Java receives as the return value.
			return JNIEnv.ToLocalJniHandle (__this.Notification);
		}
#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile']/class[@name='NotificationParams']/method[@name='getId' and count(parameter)=0]"
		public virtual unsafe int Id {
			[Register ("getId", "()I", "GetGetIdHandler")]
			get {
				const string __id = "getId.()I";
				// Calls the Java getId through _members. Passing this lets the call go to the Java
				// object behind this wrapper.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile']/class[@name='NotificationParams']/method[@name='getNotification' and count(parameter)=0]"
		public virtual unsafe global::Android.App.Notification Notification {
			[Register ("getNotification", "()Landroid/app/Notification;", "GetGetNotificationHandler")]
			get {
				const string __id = "getNotification.()Landroid/app/Notification;";
				try {
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// GetObject takes over the returned local reference and wraps it as a managed
					// Notification.
					return global::Java.Lang.Object.GetObject<global::Android.App.Notification> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				} finally {
				}
			}
		}
	}
}

/*
 * Managed wrappers let .NET code work with a Java record class and three of its nested classes,
 * forwarding every property and method to the Java object behind each wrapper. Each wrapper keeps
 * a static JniPeerMembers table that caches the Java class and its method IDs. Managed calls pass
 * through that table as JNI invocations, and Java results are converted back into managed strings,
 * lists or wrapper objects. For overridable members, a lazily built delegate and a static n_
 * callback let Java reach managed overrides. Constructors either adopt an existing Java handle or
 * create the Java object themselves and then bind it to the wrapper.
 */
using System;
using Android.Runtime;
using Java.Interop;

namespace TalreDex.Android.Record {
	/// <summary>
	/// DoNotGenerateAcw tells the build that the Java class already exists, so no Java callable
	/// wrapper is generated for this type; the Register name is the JNI class path used for every
	/// lookup below.
	/// </summary>
	[global::Android.Runtime.Register ("com/caldara/mobile/record/Intraday", DoNotGenerateAcw=true)]
	public class Intraday : global::TalreDex.Android.Record.BaseRecord, global::Java.IO.ISerializable {

		// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.DataPoint']"
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Intraday$DataPoint", DoNotGenerateAcw=true)]
		public class DataPoint : global::Java.Lang.Object, global::Java.IO.ISerializable {
			/// <summary>
			/// Per-class cache of the Java class reference and resolved method IDs; every getter
			/// and constructor in DataPoint goes through it, so the JNI path string here must match
			/// the Register attribute above.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Intraday$DataPoint", typeof (DataPoint));

			/// <summary>
			/// Declared with new so that DataPoint reports its own Java class handle instead of the
			/// one from Java.Lang.Object.
			/// </summary>
			internal static new IntPtr class_ref {
				get {
					return _members.JniPeerType.PeerReference.Handle;
				}
			}

			/// <summary>
			/// Returning this type's own table makes the shared Java.Lang.Object machinery resolve
			/// members against DataPoint's Java class.
			/// </summary>
			public override global::Java.Interop.JniPeerMembers JniPeerMembers {
				get { return _members; }
			}

			/// <summary>
			/// ThresholdClass and ThresholdType describe the declaring type; the invoke helpers
			/// compare the runtime type against them to choose between virtual and non-virtual JNI
			/// dispatch.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return _members.JniPeerType.PeerReference.Handle; }
			}

			protected override global::System.Type ThresholdType {
				get { return _members.ManagedPeerType; }
			}

			/// <summary>
			/// Used by the runtime to wrap a Java object that already exists; transfer says whether
			/// this wrapper takes over the given reference.
			/// </summary>
			protected DataPoint (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.DataPoint']/constructor[@name='Intraday.DataPoint' and count(parameter)=0]"
			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public unsafe DataPoint () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// A non-zero Handle means the object is being activated for an existing Java
				// instance, so no second Java object may be created.
				if (Handle != IntPtr.Zero)
					return;
		
				// GetType() is passed so that a managed subclass is allocated as its own Java type
				// rather than as plain DataPoint.
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				// The new local reference is handed to the wrapper before the Java constructor
				// runs, so callbacks made during construction can already find this managed peer.
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				// Runs the Java no-argument constructor on the object allocated above; it must
				// follow SetHandle.
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

			/// <summary>
			/// Cached delegate for the getRecordId callback; it stays null until Java first asks
			/// for the handler.
			/// </summary>
			static Delegate? cb_getRecordId;
			#pragma warning disable 0169
			/// <summary>
			/// The runtime finds this method by the name given in the Register attribute on
			/// RecordId's getter and registers the returned delegate as the native implementation
			/// of getRecordId.
			/// </summary>
			static Delegate GetGetRecordIdHandler ()
			{
				if (cb_getRecordId == null)
					cb_getRecordId = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRecordId);
				return cb_getRecordId;
			}

			/// <summary>
			/// Entry point from Java when getRecordId is called on an instance whose managed type
			/// overrides RecordId.
			/// </summary>
			static IntPtr n_GetRecordId (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer because Java still owns native__this; the call only looks up the
				// existing managed peer.
				var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday.DataPoint> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// The managed string is turned into a new Java string local reference, which
				// becomes the return value Java receives.
				return JNIEnv.NewString (__this.RecordId);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.DataPoint']/method[@name='getRecordId' and count(parameter)=0]"
			public virtual unsafe string RecordId {
				// The third argument names the connector method, which makes this getter
				// overridable from managed subclasses.
				[global::Android.Runtime.Register ("getRecordId", "()Ljava/lang/String;", "GetGetRecordIdHandler")]
				get {
					const string __id = "getRecordId.()Ljava/lang/String;";

					// When this is a managed subclass, the helper calls the Java method
					// non-virtually, so the call cannot bounce back through n_GetRecordId into the
					// override.
					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// TransferLocalRef lets GetString release the returned local reference after
					// copying the text.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			static Delegate? cb_getValue;
			#pragma warning disable 0169
			/// <summary>
			/// Same lazy pattern as GetGetRecordIdHandler; the delegate is built on the first
			/// request and reused afterwards.
			/// </summary>
			static Delegate GetGetValueHandler ()
			{
				if (cb_getValue == null)
					cb_getValue = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetValue);
				return cb_getValue;
			}

			static IntPtr n_GetValue (IntPtr jnienv, IntPtr native__this)
			{
				var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday.DataPoint> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
				// Converts the managed peer to a local JNI reference for Java; a null Value
				// produces a Java null.
				return JNIEnv.ToLocalJniHandle (__this.Value);
			}
			#pragma warning restore 0169

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.DataPoint']/method[@name='getValue' and count(parameter)=0]"
			public virtual unsafe global::Java.Lang.Object? Value {
				[global::Android.Runtime.Register ("getValue", "()Ljava/lang/Object;", "GetGetValueHandler")]
				get {
					const string __id = "getValue.()Ljava/lang/Object;";

					var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
					// GetObject returns the existing managed peer for the handle if one exists, or
					// wraps it; a zero handle yields null, matching the nullable return type.
					return global::Java.Lang.Object.GetObject<global::Java.Lang.Object> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
				}
			}
		}


		// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']"
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Intraday$IntradayDevice", DoNotGenerateAcw=true)]
		public sealed class IntradayDevice : global::Java.Lang.Object, global::Java.IO.ISerializable {
			/// <summary>
			/// Cache for the nested IntradayDevice Java class, used by both constructors and all
			/// five getters.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Intraday$IntradayDevice", typeof (IntradayDevice));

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
			/// Internal, so outside code gets IntradayDevice wrappers either from the constructors
			/// below or from GetIntradayDevice.
			/// </summary>
			internal IntradayDevice (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']/constructor[@name='Intraday.IntradayDevice' and count(parameter)=0]"
			[global::Android.Runtime.Register (".ctor", "()V", "")]
			public unsafe IntradayDevice () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Skips creation when the wrapper already has a Java object.
				if (Handle != IntPtr.Zero)
					return;
		
				var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
				SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
				_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
			}

			// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']/constructor[@name='Intraday.IntradayDevice' and count(parameter)=5 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='java.lang.String'] and parameter[5][@type='java.lang.String']]"
			[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", "")]
			public unsafe IntradayDevice (string id, string manufacturer, string model, string type, string softwareVersion) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
			    // The check runs before any string is converted, so an early return allocates no
			    // JNI references.
			    if (Handle != IntPtr.Zero)
						return;
		
				// Each argument becomes a Java string local reference; these five must stay valid
				// until FinishCreateInstance returns.
				IntPtr native_id = JNIEnv.NewString (id);
				IntPtr native_manufacturer = JNIEnv.NewString (manufacturer);
				IntPtr native_model = JNIEnv.NewString (model);
				IntPtr native_type = JNIEnv.NewString (type);
				IntPtr native_softwareVersion = JNIEnv.NewString (softwareVersion);
				try {
					// The slot order must match the JNI signature (id, manufacturer, model, type,
					// softwareVersion), because the Java constructor receives the arguments by
					// position only.
					JniArgumentValue* __args = stackalloc JniArgumentValue [5];
					__args [0] = new JniArgumentValue (native_id);
					__args [1] = new JniArgumentValue (native_manufacturer);
					__args [2] = new JniArgumentValue (native_model);
					__args [3] = new JniArgumentValue (native_type);
					__args [4] = new JniArgumentValue (native_softwareVersion);
					// The signature string is the lookup key for the constructor ID and must be
					// identical here and in FinishCreateInstance.
					var __r = _members.InstanceMethods.StartCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", GetType (), __args);
					SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
					_members.InstanceMethods.FinishCreateInstance ("(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V", this, __args);
				} finally {
					// Runs even if construction throws, so none of the five local references
					// outlive this call.
					JNIEnv.DeleteLocalRef (native_id);
					JNIEnv.DeleteLocalRef (native_manufacturer);
					JNIEnv.DeleteLocalRef (native_model);
					JNIEnv.DeleteLocalRef (native_type);
					JNIEnv.DeleteLocalRef (native_softwareVersion);
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']/method[@name='getId' and count(parameter)=0]"
			public unsafe string Id {
				// An empty connector and a sealed class mean there is no managed override and no
				// n_ callback for these getters.
				[global::Android.Runtime.Register ("getId", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getId.()Ljava/lang/String;";

					// InvokeAbstractObjectMethod always dispatches virtually; the non-virtual path
					// is not needed because the sealed type cannot be subclassed in managed code.
					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']/method[@name='getManufacturer' and count(parameter)=0]"
			public unsafe string Manufacturer {
				[global::Android.Runtime.Register ("getManufacturer", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getManufacturer.()Ljava/lang/String;";

					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// The local reference returned by getManufacturer is released once its text is
					// copied.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']/method[@name='getModel' and count(parameter)=0]"
			public unsafe string Model {
				[global::Android.Runtime.Register ("getModel", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getModel.()Ljava/lang/String;";

					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']/method[@name='getSoftwareVersion' and count(parameter)=0]"
			public unsafe string SoftwareVersion {
				[global::Android.Runtime.Register ("getSoftwareVersion", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getSoftwareVersion.()Ljava/lang/String;";

					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// Same pattern as Id: a virtual call, then the Java string is copied and its
					// local reference freed.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}

			// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayDevice']/method[@name='getType' and count(parameter)=0]"
			public unsafe string Type {
				[global::Android.Runtime.Register ("getType", "()Ljava/lang/String;", "")]
				get {
					const string __id = "getType.()Ljava/lang/String;";

					var __rm = _members.InstanceMethods.InvokeAbstractObjectMethod (__id, this, null);
					// Exposed as Type, a property of this class that hides nothing in System.Type.
					return JNIEnv.GetString (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
				}
			}
		}


		// Metadata.xml XPath class reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday.IntradayRange']"
		[global::Android.Runtime.Register ("com/caldara/mobile/record/Intraday$IntradayRange", DoNotGenerateAcw=true)]
		public sealed class IntradayRange : global::Java.Lang.Object, global::Java.IO.ISerializable {
			/// <summary>
			/// IntradayRange exposes no Java members; the wrapper only carries the class binding so
			/// that the Range property has a managed type.
			/// </summary>
			internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Intraday$IntradayRange", typeof (IntradayRange));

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
			/// The only constructor wraps an existing handle, so wrappers arise only through
			/// GetObject, as in the Range getter and its callback.
			/// </summary>
			internal IntradayRange (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}



		/// <summary>
		/// Cache for the outer Java class, shared by its constructor and all of its members below.
		/// </summary>
		internal static readonly JniPeerMembers _members = new XAPeerMembers ("com/caldara/mobile/record/Intraday", typeof (Intraday));

		/// <summary>
		/// Hides BaseRecord's class_ref so that this type reports its own Java class.
		/// </summary>
		internal new static IntPtr class_ref {
			get {
				return _members.JniPeerType.PeerReference.Handle;
			}
		}

		public override global::Java.Interop.JniPeerMembers JniPeerMembers {
			get { return _members; }
		}

		/// <summary>
		/// These overrides make the invoke helpers treat Intraday as the declaring type when
		/// deciding on virtual or non-virtual dispatch.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return _members.JniPeerType.PeerReference.Handle; }
		}

		protected override global::System.Type ThresholdType {
			get { return _members.ManagedPeerType; }
		}

		/// <summary>
		/// Protected so that managed subclasses can also be activated from existing Java handles.
		/// </summary>
		protected Intraday (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday']/constructor[@name='Intraday' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe Intraday () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// An existing handle means this wrapper is being activated, so constructing a new Java
			// object is skipped.
			if (Handle != IntPtr.Zero)
				return;
		
			// Allocation and construction are split so that SetHandle can bind the peer between
			// them.
			var __r = _members.InstanceMethods.StartCreateInstance ("()V", GetType (), null);
			SetHandle (__r.Handle, JniHandleOwnership.TransferLocalRef);
			_members.InstanceMethods.FinishCreateInstance ("()V", this, null);
		}

		static Delegate? cb_getDataPointTotal;
		#pragma warning disable 0169
		/// <summary>
		/// Builds the getDataPointTotal callback delegate once and returns the cached one
		/// afterwards.
		/// </summary>
		static Delegate GetGetDataPointTotalHandler ()
		{
			if (cb_getDataPointTotal == null)
				cb_getDataPointTotal = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_GetDataPointTotal);
			return cb_getDataPointTotal;
		}

		static int n_GetDataPointTotal (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A primitive int needs no reference handling and is returned to Java unchanged.
			return __this.DataPointTotal;
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday']/method[@name='getDataPointTotal' and count(parameter)=0]"
		public virtual unsafe int DataPointTotal {
			[global::Android.Runtime.Register ("getDataPointTotal", "()I", "GetGetDataPointTotalHandler")]
			get {
				const string __id = "getDataPointTotal.()I";

				// The count comes straight from the Java getter; no JNI reference is created for
				// an int result.
				var __rm = _members.InstanceMethods.InvokeVirtualInt32Method (__id, this, null);
				return __rm;
			}
		}

		static Delegate? cb_getDataPoints;
		#pragma warning disable 0169
		static Delegate GetGetDataPointsHandler ()
		{
			if (cb_getDataPoints == null)
				cb_getDataPoints = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDataPoints);
			return cb_getDataPoints;
		}

		static IntPtr n_GetDataPoints (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// ToLocalJniHandle converts the managed list into a Java list local reference that
			// Java receives.
			return JavaList<global::TalreDex.Android.Record.Intraday.DataPoint>.ToLocalJniHandle (__this.DataPoints);
		}
		#pragma warning restore 0169

		static Delegate? cb_setDataPoints_Ljava_util_List_;
		#pragma warning disable 0169
		static Delegate GetSetDataPoints_Ljava_util_List_Handler ()
		{
			if (cb_setDataPoints_Ljava_util_List_ == null)
				cb_setDataPoints_Ljava_util_List_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetDataPoints_Ljava_util_List_);
			return cb_setDataPoints_Ljava_util_List_;
		}

		static void n_SetDataPoints_Ljava_util_List_ (IntPtr jnienv, IntPtr native__this, IntPtr native_dataPoints)
		{
			var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The Java list is wrapped without taking ownership of native_dataPoints, since Java
			// still holds that reference.
			var dataPoints = JavaList<global::TalreDex.Android.Record.Intraday.DataPoint>.FromJniHandle (native_dataPoints, JniHandleOwnership.DoNotTransfer);
			__this.DataPoints = dataPoints!;
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday']/method[@name='getDataPoints' and count(parameter)=0]"
		public virtual unsafe global::System.Collections.Generic.IList<global::TalreDex.Android.Record.Intraday.DataPoint>? DataPoints {
			[global::Android.Runtime.Register ("getDataPoints", "()Ljava/util/List;", "GetGetDataPointsHandler")]
			get {
				const string __id = "getDataPoints.()Ljava/util/List;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Wraps the returned Java list as a managed IList; TransferLocalRef hands the
				// returned local reference over to that wrapper.
				return JavaList<global::TalreDex.Android.Record.Intraday.DataPoint>.FromJniHandle (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
			}
			[global::Android.Runtime.Register ("setDataPoints", "(Ljava/util/List;)V", "GetSetDataPoints_Ljava_util_List_Handler")]
			set {
				const string __id = "setDataPoints.(Ljava/util/List;)V";
				// Converts the managed list into a Java list local reference, which is only valid
				// for this call.
				var native_dataPoints = JavaList<global::TalreDex.Android.Record.Intraday.DataPoint>.ToLocalJniHandle (value);
				try {
					JniArgumentValue* __args = stackalloc JniArgumentValue [1];
					__args [0] = new JniArgumentValue (native_dataPoints);
					_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				} finally {
					// The finally block frees the converted list's local reference even when
					// setDataPoints throws.
					JNIEnv.DeleteLocalRef (native_dataPoints);
					// KeepAlive keeps the managed list reachable until the Java call has returned.
					GC.KeepAlive (value);
				}
			}
		}

		static Delegate? cb_getRange;
		#pragma warning disable 0169
		static Delegate GetGetRangeHandler ()
		{
			if (cb_getRange == null)
				cb_getRange = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetRange);
			return cb_getRange;
		}

		static IntPtr n_GetRange (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// A null Range is returned to Java as a null reference.
			return JNIEnv.ToLocalJniHandle (__this.Range);
		}
		#pragma warning restore 0169

		static Delegate? cb_setRange_Lcom_talredex_record_Intraday_IntradayRange_;
		#pragma warning disable 0169
		static Delegate GetSetRange_Lcom_talredex_record_Intraday_IntradayRange_Handler ()
		{
			if (cb_setRange_Lcom_talredex_record_Intraday_IntradayRange_ == null)
				cb_setRange_Lcom_talredex_record_Intraday_IntradayRange_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetRange_Lcom_talredex_record_Intraday_IntradayRange_);
			return cb_setRange_Lcom_talredex_record_Intraday_IntradayRange_;
		}

		static void n_SetRange_Lcom_talredex_record_Intraday_IntradayRange_ (IntPtr jnienv, IntPtr native__this, IntPtr native_range)
		{
			var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java owns native_range, so the wrapper is looked up or created without taking over
			// that reference.
			var range = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday.IntradayRange> (native_range, JniHandleOwnership.DoNotTransfer)!;
			__this.Range = range;
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday']/method[@name='getRange' and count(parameter)=0]"
		public virtual unsafe global::TalreDex.Android.Record.Intraday.IntradayRange? Range {
			[global::Android.Runtime.Register ("getRange", "()Lcom/caldara/mobile/record/Intraday$IntradayRange;", "GetGetRangeHandler")]
			get {
				const string __id = "getRange.()Lcom/caldara/mobile/record/Intraday$IntradayRange;";

				var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
				// Unlike GetIntradayDevice, this getter keeps a null result as null through the
				// nullable return type.
				return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday.IntradayRange> (__rm.Handle, JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register ("setRange", "(Lcom/caldara/mobile/record/Intraday$IntradayRange;)V", "GetSetRange_Lcom_talredex_record_Intraday_IntradayRange_Handler")]
			set {
				const string __id = "setRange.(Lcom/caldara/mobile/record/Intraday$IntradayRange;)V";
				JniArgumentValue* __args = stackalloc JniArgumentValue [1];
				// A null value is passed to Java as a null reference; otherwise the wrapper's
				// existing handle is passed directly, so no local reference needs freeing.
				__args [0] = new JniArgumentValue (value == null ? IntPtr.Zero : ((global::Java.Lang.Object) value).Handle);
				_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
				// Keeps value from being collected, and its handle released, while setRange is
				// still running.
				GC.KeepAlive (value);
			}
		}

		static Delegate? cb_getIntradayDevice;
		#pragma warning disable 0169
		static Delegate GetGetIntradayDeviceHandler ()
		{
			if (cb_getIntradayDevice == null)
				cb_getIntradayDevice = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetIntradayDevice);
			return cb_getIntradayDevice;
		}

		static IntPtr n_GetIntradayDevice (IntPtr jnienv, IntPtr native__this)
		{
			var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// Java receives a new local reference to the device returned by the managed override.
			return JNIEnv.ToLocalJniHandle (__this.GetIntradayDevice ());
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday']/method[@name='getIntradayDevice' and count(parameter)=0]"
		[global::Android.Runtime.Register ("getIntradayDevice", "()Lcom/caldara/mobile/record/Intraday$IntradayDevice;", "GetGetIntradayDeviceHandler")]
		public virtual unsafe global::TalreDex.Android.Record.Intraday.IntradayDevice GetIntradayDevice ()
		{
			const string __id = "getIntradayDevice.()Lcom/caldara/mobile/record/Intraday$IntradayDevice;";

			var __rm = _members.InstanceMethods.InvokeVirtualObjectMethod (__id, this, null);
			// The null-forgiving operator only silences the compiler; a null from Java still
			// arrives as null.
			return global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday.IntradayDevice> (__rm.Handle, JniHandleOwnership.TransferLocalRef)!;
		}

		static Delegate? cb_setIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_;
		#pragma warning disable 0169
		static Delegate GetSetIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_Handler ()
		{
			if (cb_setIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_ == null)
				cb_setIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_);
			return cb_setIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_;
		}

		static void n_SetIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_ (IntPtr jnienv, IntPtr native__this, IntPtr native_intradayDevice)
		{
			var __this = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday> (jnienv, native__this, JniHandleOwnership.DoNotTransfer)!;
			// The device wrapper is resolved without taking ownership of the reference that Java
			// passed in.
			var intradayDevice = global::Java.Lang.Object.GetObject<global::TalreDex.Android.Record.Intraday.IntradayDevice> (native_intradayDevice, JniHandleOwnership.DoNotTransfer)!;
			__this.SetIntradayDevice (intradayDevice);
		}
		#pragma warning restore 0169

		// Metadata.xml XPath method reference: path="/api/package[@name='com.caldara.mobile.record']/class[@name='Intraday']/method[@name='setIntradayDevice' and count(parameter)=1 and parameter[1][@type='com.caldara.mobile.record.Intraday.IntradayDevice']]"
		[global::Android.Runtime.Register ("setIntradayDevice", "(Lcom/caldara/mobile/record/Intraday$IntradayDevice;)V", "GetSetIntradayDevice_Lcom_talredex_record_Intraday_IntradayDevice_Handler")]
		public virtual unsafe void SetIntradayDevice (global::TalreDex.Android.Record.Intraday.IntradayDevice intradayDevice)
		{
			const string __id = "setIntradayDevice.(Lcom/caldara/mobile/record/Intraday$IntradayDevice;)V";
			JniArgumentValue* __args = stackalloc JniArgumentValue [1];
			// As in the Range setter, the wrapper's own handle is passed, and a null device
			// becomes a Java null.
			__args [0] = new JniArgumentValue (intradayDevice == null ? IntPtr.Zero : ((global::Java.Lang.Object) intradayDevice).Handle);
			_members.InstanceMethods.InvokeVirtualVoidMethod (__id, this, __args);
			// Holds intradayDevice alive until the Java call completes, so its handle stays valid
			// throughout.
			GC.KeepAlive (intradayDevice);
		}

	}
}

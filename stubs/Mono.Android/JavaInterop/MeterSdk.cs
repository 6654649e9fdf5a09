// Stand-in for the meter maker's Java SDK (the com.caldara.mobile classes that TalreDex.Android.BLE and TalreDex.Android.Core bind) as the host
// JVM holds it, with only the members that Pelnoro.Droid's CaldaraNativeService calls: PassiveBluetoothManager (its one
// instance, holding the Bluetooth listener it is given), Session (its one instance, holding the User it is
// started with until it is ended, and its session listener) and User (holding its organization id, user id and
// mobile token). No meter is here: no peripheral is found and no record is yielded, so no listener is called.
// Every other class of the SDK is absent (ClassNotFoundException) and every other member of these classes is
// missing (NoSuchMethodError), as on a JVM without them.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Java.Interop
{
    /// <summary>A Java method: its receiver (null for a static method or a constructor) and JNI arguments,
    /// giving a reference (a constructor gives its new object), or zero for void.</summary>
    internal unsafe delegate IntPtr JavaMethod(object self, JniArgumentValue* parameters);

    /// <summary>The SDK's classes in the host JVM, by JNI name; each method by "name.signature".</summary>
    internal static unsafe class MeterSdk
    {
        sealed class PassiveBluetoothManager
        {
            public IntPtr Listener;
        }

        sealed class Session
        {
            public User User;
            public IntPtr Listener;
        }

        sealed class User
        {
            public string OrgId;
            public string UserId;
            public string MobileToken;
        }

        static readonly PassiveBluetoothManager _manager = new PassiveBluetoothManager();
        static readonly Session _session = new Session();

        static readonly Dictionary<string, Dictionary<string, JavaMethod>> _classes = new Dictionary<string, Dictionary<string, JavaMethod>>
        {
            ["com/caldara/mobile/ble/PassiveBluetoothManager"] = new Dictionary<string, JavaMethod>
            {
                ["getInstance.()Lcom/caldara/mobile/ble/PassiveBluetoothManager;"] = (self, p) => JniReferences.Add(_manager),
                ["setBluetoothListener.(Lcom/caldara/mobile/ble/PassiveBluetoothManager$BluetoothListener;)V"] = (self, p) =>
                {
                    ((PassiveBluetoothManager)self).Listener = p[0].Reference;
                    return IntPtr.Zero;
                },
            },
            ["com/caldara/mobile/Session"] = new Dictionary<string, JavaMethod>
            {
                ["getInstance.()Lcom/caldara/mobile/Session;"] = (self, p) => JniReferences.Add(_session),
                ["startSessionWithUser.(Lcom/caldara/mobile/User;)V"] = (self, p) =>
                {
                    ((Session)self).User = (User)JniReferences.Get(p[0].Reference, JniHandleOwnership.DoNotTransfer);
                    return IntPtr.Zero;
                },
                ["endSession.()V"] = (self, p) =>
                {
                    ((Session)self).User = null;
                    return IntPtr.Zero;
                },
                ["setSessionListener.(Lcom/caldara/mobile/SessionListener;)V"] = (self, p) =>
                {
                    ((Session)self).Listener = p[0].Reference;
                    return IntPtr.Zero;
                },
            },
            ["com/caldara/mobile/User"] = new Dictionary<string, JavaMethod>
            {
                ["<init>.(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)V"] = (self, p) => JniReferences.Add(new User
                {
                    OrgId = JNIEnv.GetString(p[0].Reference, JniHandleOwnership.DoNotTransfer),
                    UserId = JNIEnv.GetString(p[1].Reference, JniHandleOwnership.DoNotTransfer),
                    MobileToken = JNIEnv.GetString(p[2].Reference, JniHandleOwnership.DoNotTransfer),
                }),
            },
        };

        /// <summary>The methods of a class the host holds; any other is not found.</summary>
        public static Dictionary<string, JavaMethod> Class(string className) =>
            _classes.TryGetValue(className, out var methods) ? methods : throw new Java.Lang.ClassNotFoundException(className.Replace('/', '.'));

        /// <summary>Calls a method on the Java object of <paramref name="self"/> (null: a static method or a constructor).</summary>
        public static IntPtr Call(string className, string encodedMember, IJavaPeerable self, JniArgumentValue* parameters)
        {
            if (!Class(className).TryGetValue(encodedMember, out var method))
                throw new Java.Lang.NoSuchMethodError(encodedMember);
            return method(self == null ? null : JniReferences.Get(((IJavaObject)self).Handle, JniHandleOwnership.DoNotTransfer), parameters);
        }
    }
}

using System;
using Android.Runtime;
using TalreDex.Android.Record;
using Java.Lang;

namespace TalreDex.Android
{
    /// <summary>
    /// Represents a protocol for event response
    /// </summary>
    [Register("com/caldara/mobile/SessionListener", "", "TalreDex.Android.ISessionListenerInvoker")]
    public interface ISessionListener : global::Android.Runtime.IJavaObject, global::System.IDisposable, global::Java.Interop.IJavaPeerable
    {
        /// <summary>
        /// The JNI signature must match the Java method exactly, or native calls will not reach
        /// this method; the failure reason is a java.lang.Error.
        /// </summary>
        [global::Android.Runtime.Register("didFailToSubmitRecord", "(Lcom/caldara/mobile/record/Record;Ljava/lang/Error;)V", "GetDidFailToSubmitRecord_Lcom_talredex_record_Record_Ljava_lang_Error_Handler:TalreDex.Android.ISessionListenerInvoker, TalreDex.Android.Core")]
        void DidFailToSubmitRecord(BaseRecord p0, Error p1);

        /// <summary>
        /// The handler string names a method on ISessionListenerInvoker in TalreDex.Android.Core and
        /// must match it.
        /// </summary>
        [global::Android.Runtime.Register("didSubmitRecord", "(Lcom/caldara/mobile/record/Record;)V", "GetDidSubmitRecord_Lcom_talredex_record_Record_Handler:TalreDex.Android.ISessionListenerInvoker, TalreDex.Android.Core")]
        void DidSubmitRecord(BaseRecord p0);
    }
}

// Stand-in for Mono.Android's Android.OS and Android.Util.Log: the main loop (one thread that runs
// posted work in order, with its SynchronizationContext), Bundle, Build and ParcelUuid.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Kitkat = 19,
        Lollipop = 21,
        M = 23,
        P = 28,
        Q = 29,
        Tiramisu = 33
    }

    public static class Build
    {
        public static string Manufacturer => "Pelnoro";
        public static string Model => "Headless";

        public static class VERSION
        {
            /// <summary>
            /// The stub always reports API level 33 and release 13, and Build gives fixed
            /// manufacturer and model strings, where Android reports the running device's own
            /// values.
            /// </summary>
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;
            public static string Release => "13";
        }
    }

    public interface IParcelable : Android.Runtime.IJavaObject
    {
    }

    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, Java.Lang.Object> _values = new Dictionary<string, Java.Lang.Object>();
        readonly Dictionary<string, IList<string>> _lists = new Dictionary<string, IList<string>>();

        public ICollection<string> KeySet() => _values.Keys.Concat(_lists.Keys).ToList();

        public Java.Lang.Object Get(string key) => _values.TryGetValue(key, out var value) ? value : null;

        public void PutString(string key, string value) => _values[key] = value == null ? null : new Java.Lang.String(value);

        public string GetString(string key) => Get(key)?.ToString();

        public void PutStringArrayList(string key, IList<string> value) => _lists[key] = value;

        public IList<string> GetStringArrayList(string key) => _lists.TryGetValue(key, out var value) ? value : null;
    }

    public sealed class ParcelUuid : Java.Lang.Object, IParcelable
    {
        public ParcelUuid(Java.Util.UUID uuid)
        {
            Uuid = uuid;
        }

        public Java.Util.UUID Uuid { get; }

        public override string ToString() => Uuid.ToString();

        public override bool Equals(object obj) => obj is ParcelUuid other && other.Uuid.Equals(Uuid);

        public override int GetHashCode() => Uuid.GetHashCode();
    }

    /// <summary>
    /// A thread that runs posted work one item after another. Work that throws is logged, and the
    /// loop goes on.
    /// </summary>
    public sealed class Looper : Java.Lang.Object
    {
        readonly BlockingCollection<Action> _queue = new BlockingCollection<Action>();
        readonly Thread _thread;

        public static Looper MainLooper { get; } = new Looper("main");

        internal Looper(string name)
        {
            SynchronizationContext = new LooperSynchronizationContext(this);
            _thread = new Thread(Loop) { IsBackground = true, Name = name };
            _thread.Start();
        }

        internal SynchronizationContext SynchronizationContext { get; }

        public bool IsCurrentThread => Thread.CurrentThread == _thread;

        internal void Post(Action action) => _queue.Add(action);

        internal void PostDelayed(Action action, long delayMillis) =>
            Task.Delay(TimeSpan.FromMilliseconds(Math.Max(0, delayMillis))).ContinueWith(_ => Post(action));

        void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(SynchronizationContext);
            foreach (var action in _queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception e)
                {
                    // The exception is logged and the loop goes on, unlike Android, where an
                    // uncaught exception on the main thread ends the process.
                    Android.Util.Log.Error(_thread.Name, e.ToString());
                }
            }
        }

        sealed class LooperSynchronizationContext : SynchronizationContext
        {
            readonly Looper _looper;

            public LooperSynchronizationContext(Looper looper)
            {
                _looper = looper;
            }

            public override void Post(SendOrPostCallback d, object state) => _looper.Post(() => d(state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (_looper.IsCurrentThread)
                {
                    d(state);
                    return;
                }
                Exception error = null;
                using (var done = new ManualResetEventSlim())
                {
                    _looper.Post(() =>
                    {
                        try { d(state); }
                        catch (Exception e) { error = e; }
                        finally { done.Set(); }
                    });
                    done.Wait();
                }
                if (error != null)
                    throw new AggregateException(error);
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }
}

namespace Android.Util
{
    /// <summary>Logcat: lines go to standard error.</summary>
    public static class Log
    {
        public static int Debug(string tag, string msg) => Write("D", tag, msg);
        public static int Info(string tag, string msg) => Write("I", tag, msg);
        public static int Warn(string tag, string msg) => Write("W", tag, msg);
        public static int Error(string tag, string msg) => Write("E", tag, msg);

        static int Write(string level, string tag, string msg)
        {
            Console.Error.WriteLine($"{level}/{tag}: {msg}");
            // The stub writes to standard error and returns the message length (0 for null), where
            // Android writes to logcat and returns the number of bytes written.
            return msg?.Length ?? 0;
        }
    }
}

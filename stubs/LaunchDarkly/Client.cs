// Stand-in for the LaunchDarkly client SDK 2.x (namespace LaunchDarkly.Sdk.Client): an LdClient whose
// flag values come from a local JSON file ({"flag-key": value, ...}) instead of LaunchDarkly's
// service. The file is named by LdClient.FlagsFile (default: the LD_FLAGS_FILE environment
// variable). Without a file the client stays uninitialized, as one that cannot reach the service.
// When the file changes, each changed flag raises FlagTracker.FlagValueChanged. Not LaunchDarkly's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LaunchDarkly.Sdk.Client.Interfaces;
using Newtonsoft.Json.Linq;

namespace LaunchDarkly.Sdk.Client
{
    public class Configuration
    {
        /// <summary>
        /// The mobile key and the evaluation-reasons setting are only stored: no service is
        /// contacted, and reasons are returned whether or not they were asked for.
        /// </summary>
        internal Configuration(string mobileKey, bool evaluationReasons)
        {
            MobileKey = mobileKey;
            EvaluationReasons = evaluationReasons;
        }

        public string MobileKey { get; }
        public bool EvaluationReasons { get; }

        public static ConfigurationBuilder Builder(string mobileKey) => new ConfigurationBuilder(mobileKey);
    }

    public class ConfigurationBuilder
    {
        readonly string mobileKey;
        bool evaluationReasons;

        internal ConfigurationBuilder(string mobileKey) { this.mobileKey = mobileKey; }

        public ConfigurationBuilder EvaluationReasons(bool value) { evaluationReasons = value; return this; }

        public Configuration Build() => new Configuration(mobileKey, evaluationReasons);
    }

    public sealed class LdClient : IDisposable
    {
        static readonly object instanceLock = new object();
        static LdClient instance;

        /// <summary>The flags file that stands for LaunchDarkly's service.</summary>
        public static string FlagsFile { get; set; } = Environment.GetEnvironmentVariable("LD_FLAGS_FILE");

        readonly object flagsLock = new object();
        Dictionary<string, LdValue> flags = new Dictionary<string, LdValue>();
        DateTime loadedStamp;
        bool offline;
        FileSystemWatcher watcher;

        LdClient(Configuration config, User user)
        {
            Config = config;
            User = user;
            FlagTracker = new FlagTracker();
            Reload();
            if (Initialized)
            {
                var path = Path.GetFullPath(FlagsFile);
                watcher = new FileSystemWatcher(Path.GetDirectoryName(path), Path.GetFileName(path));
                watcher.Changed += (s, e) => Reload();
                watcher.Created += (s, e) => Reload();
                watcher.EnableRaisingEvents = true;
            }
        }

        public Configuration Config { get; }
        public User User { get; private set; }
        public bool Initialized { get; private set; }
        public IFlagTracker FlagTracker { get; }

        /// <summary>
        /// maxWaitTime is ignored here, as it is in Identify. The flags file is read before Init
        /// returns, where the real client waits up to that time for the service.
        /// </summary>
        public static LdClient Init(Configuration config, User user, TimeSpan maxWaitTime)
        {
            lock (instanceLock)
            {
                if (instance != null)
                    throw new Exception("LdClient instance already exists.");
                return instance = new LdClient(config, user);
            }
        }

        public static Task<LdClient> InitAsync(Configuration config, User user) =>
            Task.Run(() => Init(config, user, TimeSpan.Zero));

        public bool Identify(User user, TimeSpan maxWaitTime)
        {
            User = user;
            Reload();
            return Initialized;
        }

        public Task<bool> IdentifyAsync(User user) => Task.Run(() => Identify(user, TimeSpan.Zero));

        public Task<bool> SetOfflineAsync(bool value)
        {
            offline = value;
            if (!value) Reload();
            return Task.FromResult(Initialized);
        }

        public IDictionary<string, LdValue> AllFlags()
        {
            lock (flagsLock) return new Dictionary<string, LdValue>(flags);
        }

        public EvaluationDetail<bool> BoolVariationDetail(string key, bool defaultValue = false) =>
            Variation(key, defaultValue, t => t.Type == JTokenType.Boolean, t => t.Value<bool>());

        public EvaluationDetail<int> IntVariationDetail(string key, int defaultValue = 0) =>
            Variation(key, defaultValue, t => t.Type == JTokenType.Integer || t.Type == JTokenType.Float, t => (int)t.Value<double>());

        public EvaluationDetail<float> FloatVariationDetail(string key, float defaultValue = 0) =>
            Variation(key, defaultValue, t => t.Type == JTokenType.Integer || t.Type == JTokenType.Float, t => t.Value<float>());

        public EvaluationDetail<string> StringVariationDetail(string key, string defaultValue) =>
            Variation(key, defaultValue, t => t.Type == JTokenType.String, t => t.Value<string>());

        public EvaluationDetail<LdValue> JsonVariationDetail(string key, LdValue defaultValue) =>
            Variation(key, defaultValue, t => true, LdValue.Of);

        EvaluationDetail<T> Variation<T>(string key, T defaultValue, Func<JToken, bool> fits, Func<JToken, T> convert)
        {
            ReloadIfChanged();
            if (!Initialized)
                return new EvaluationDetail<T>(defaultValue, null, EvaluationReason.ErrorReason(EvaluationErrorKind.ClientNotReady));
            LdValue value;
            lock (flagsLock)
            {
                if (!flags.TryGetValue(key, out value))
                    return new EvaluationDetail<T>(defaultValue, null, EvaluationReason.ErrorReason(EvaluationErrorKind.FlagNotFound));
            }
            var token = value.ToToken();
            if (!fits(token))
                return new EvaluationDetail<T>(defaultValue, null, EvaluationReason.ErrorReason(EvaluationErrorKind.WrongType));
            // Every flag that is found reports variation 0 and a fallthrough reason, where the
            // real client passes on the variation index and reason the service sent for that flag.
            return new EvaluationDetail<T>(convert(token), 0, EvaluationReason.FallthroughReason);
        }

        void ReloadIfChanged()
        {
            if (offline || string.IsNullOrEmpty(FlagsFile) || !File.Exists(FlagsFile)) return;
            if (File.GetLastWriteTimeUtc(FlagsFile) != loadedStamp) Reload();
        }

        void Reload()
        {
            if (offline) return;
            var path = FlagsFile;
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
            {
                Initialized = false;
                return;
            }

            JObject json;
            DateTime stamp;
            try
            {
                stamp = File.GetLastWriteTimeUtc(path);
                json = JObject.Parse(File.ReadAllText(path));
            }
            catch (IOException)
            {
                return; // being written: the watcher raises again when it is done
            }
            catch (Newtonsoft.Json.JsonReaderException)
            {
                return;
            }

            var changes = new List<FlagValueChangeEvent>();
            lock (flagsLock)
            {
                var fresh = json.Properties().ToDictionary(p => p.Name, p => LdValue.Of(p.Value));
                foreach (var pair in fresh)
                {
                    if (!flags.TryGetValue(pair.Key, out var old))
                        changes.Add(new FlagValueChangeEvent(pair.Key, pair.Value, LdValue.Null, false));
                    else if (!old.Equals(pair.Value))
                        changes.Add(new FlagValueChangeEvent(pair.Key, pair.Value, old, false));
                }

                foreach (var pair in flags.Where(f => !fresh.ContainsKey(f.Key)))
                    changes.Add(new FlagValueChangeEvent(pair.Key, LdValue.Null, pair.Value, true));
                var wasInitialized = Initialized;
                flags = fresh;
                loadedStamp = stamp;
                Initialized = true;
                if (!wasInitialized) changes.Clear();
            }

            foreach (var change in changes)
                ((FlagTracker)FlagTracker).Raise(this, change);
        }

        public void Dispose()
        {
            watcher?.Dispose();
            watcher = null;
            lock (instanceLock)
            {
                if (instance == this) instance = null;
            }
        }
    }

    class FlagTracker : IFlagTracker
    {
        public event EventHandler<FlagValueChangeEvent> FlagValueChanged;

        internal void Raise(object sender, FlagValueChangeEvent change) => FlagValueChanged?.Invoke(sender, change);
    }
}

namespace LaunchDarkly.Sdk.Client.Interfaces
{
    public interface IFlagTracker
    {
        event EventHandler<FlagValueChangeEvent> FlagValueChanged;
    }

    public struct FlagValueChangeEvent
    {
        public FlagValueChangeEvent(string key, LdValue newValue, LdValue oldValue, bool deleted)
        {
            Key = key;
            NewValue = newValue;
            OldValue = oldValue;
            Deleted = deleted;
        }

        public string Key { get; }
        public LdValue NewValue { get; }
        public LdValue OldValue { get; }
        public bool Deleted { get; }
    }
}

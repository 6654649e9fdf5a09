using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using CommonServiceLocator;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Alerts;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.Common.Mobile.Core.Services.FeatureFlag;
using LANBEREX.Common.Mobile.Core.Services.SystemService;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Config;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Messages;
using LANBEREX.IDM.Mobile.Services.Analytics;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Services.Data;
using LANBEREX.IDM.Mobile.Services.DoseCapture;
using LANBEREX.IDM.Mobile.Services.EventLogService;
using LANBEREX.IDM.Mobile.Services.Goals;
using LANBEREX.IDM.Mobile.Services.Net;
using LANBEREX.IDM.Mobile.Services.SystemService;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LaunchDarkly.Sdk.Client;
using Xunit;

namespace Pelnoro.Tests.IDM
{
    /// <summary>
    /// The app's LANBEREX.IDM.Mobile services registered in SimpleIoc as App.InitCriticalServices and
    /// InitOtherServices register them, over a real repository in a temporary folder, the
    /// shipped flags file and the shipped Contentful entries; the device's own services (preferences, files, notifications,
    /// locale, device info, the Android head's event log) are in-memory doubles made by <see cref="Device"/>.
    /// </summary>
    public sealed class IdmServices : IDisposable
    {
        public readonly RepositoryService Repo = new RepositoryService();
        public readonly IdmUser User = new IdmUser("idm-user-1") { InformalGivenName = "Ann" };
        public readonly ConcurrentDictionary<string, object> Preferences = new ConcurrentDictionary<string, object>();
        public readonly ConcurrentDictionary<string, string> Files = new ConcurrentDictionary<string, string>();
        public readonly List<NotificationEventArgs> Notifications = new List<NotificationEventArgs>();
        public readonly string FlagsFile = Path.GetTempFileName();
        readonly FeatureFlagService flags = new FeatureFlagService();

        public IdmServices(Func<string, string> flagsEdit = null)
        {
            File.WriteAllText(FlagsFile, (flagsEdit ?? (s => s))(File.ReadAllText(ShippedFile("stubs/Servers/flags.json"))));
            LdClient.FlagsFile = FlagsFile;
            Contentful.Core.ContentfulClient.ContentFolder = Path.GetDirectoryName(ShippedFile("stubs/Servers/content/README.md"));

            ResetContainer();
            var provider = new SimpleIocLocatorProvider(SimpleIoc.Default);
            ServiceLocator.SetLocatorProvider(() => provider);

            Assert.True(Repo.Initialize(new RepositoryInitOptions { LocalName = "idm" + Guid.NewGuid().ToString("N"), EncryptionKey = "key" }));
            Repo.SetDefaultMetaData(new[] { "lookup-1" }, new[] { User.Id, "lookup-1" }, User.Id);
            Repo.Save(User);
            Repo.Save(new UserLookup("lookup-1", User.Id));

            IoCRegistry.Register<IRepositoryService>(() => Repo);
            IoCRegistry.Register<IErrorHandler, ErrorHandler>();
            IoCRegistry.Register<ILocalPreferences>(() => Device.Make<ILocalPreferences>((name, a) => name switch
            {
                "Get" => Preferences.TryGetValue((string)a[0], out var v) ? v : a[1],
                "Set" => Preferences[(string)a[0]] = a[1],
                _ => Preferences.TryRemove((string)a[0], out _)
            }));
            IoCRegistry.Register<IInternalStorageService>(() => Device.Make<IInternalStorageService>((name, a) => name switch
            {
                "WriteASCIIAsync" => Task.FromResult(Files[(string)a[0]] = (string)a[1]),
                "ReadASCIIAsync" => Task.FromResult(Files.TryGetValue((string)a[0], out var v) ? v : null),
                "Delete" => Task.FromResult(Files.TryRemove((string)a[0], out _)),
                _ => null
            }));
            IoCRegistry.Register<INotificationPlatform>(() => Device.Make<INotificationPlatform>((name, a) =>
            {
                if (name == "Notify") lock (Notifications) Notifications.Add((NotificationEventArgs)a[0]);
                return null;
            }));
            IoCRegistry.Register<ILocalize>(() => Device.Make<ILocalize>((name, a) => name switch
            {
                "GetCurrentCultureInfo" => new CultureInfo("en-US"),
                "GetCountry" or "GetOsCountry" => "US",
                "GetLanguage" => "en",
                "GetUserSupportedLanguages" => new List<string> { "en-US" },
                _ => null
            }));
            IoCRegistry.Register<ISystemInfoService>(() => Device.Make<ISystemInfoService>((name, a) => name switch
            {
                "GetApplicationVersion" => "1.0.0",
                "GetOsName" => "Android",
                _ => null
            }));
            IoCRegistry.Register<IEventLogService>(() => Device.Make<IEventLogService>((name, a) => null));
            IoCRegistry.Register<IFeatureFlagService>(() => flags);

            // App.InitCriticalServices and InitOtherServices, the ones these jobs reach.
            IoCRegistry.Register<IMessageQueue, MessageQueue>();
            IoCRegistry.Register<IRestService, RestService>();
            IoCRegistry.Register<ILaunchDarklyService, LaunchDarklyService>();
            IoCRegistry.Register<IConfigBuilder, ConfigBuilder>();
            IoCRegistry.Register<IAppPreferencesService, AppPreferencesService>();
            IoCRegistry.Register<INotificationService, NotificationService>();
            IoCRegistry.Register<IIdmUserProfileService, IdmUserProfileService>();
            IoCRegistry.Register<ITimeProvider, LANBEREX.IDM.Mobile.Services.SystemService.TimeProvider>();
            IoCRegistry.Register<IAnalyticsService, AnalyticsService>();
            IoCRegistry.Register<IContentService, ContentService>();
            IoCRegistry.Register<IPersonalDataService, PersonalDataService>();
            IoCRegistry.Register<IBGEventDataService, BGEventDataService>();
            IoCRegistry.Register<IMasterContentIdLookupService, MasterContentIdLookupService>();
            IoCRegistry.Register<IContentTypeMapper, ContentTypeMapper>();
            IoCRegistry.Register<IContentSelectorService, ContentSelectorService>();
            IoCRegistry.Register<IFeatureEnabledService, FeatureEnabledService>();
            IoCRegistry.Register<IProgramService, ProgramService>();
            IoCRegistry.Register<IRemindersManager, RemindersManager>();
            IoCRegistry.Register<IDoseLoggingService, DoseLoggingService>();
            IoCRegistry.Register<IGoalsService, GoalsService>();
            IoCRegistry.Register<IContentfulService, ContentfulService>();
            IoCRegistry.Register<IActivityService, ActivityService>();

            IoCRegistry.Locate<IConfigBuilder>().Build();
            // Signed in: the user document is loaded, as the app's start does.
            Assert.Equal(User.Id, Get<IIdmUserProfileService>().GetUserDoc().Result.Id);
        }

        public T Get<T>() where T : class => IoCRegistry.Locate<T>();

        public void Dispose()
        {
            flags.Instance?.Dispose();
            ResetContainer();
            Repo.DeleteLocalStore();
            File.Delete(FlagsFile);
        }

        /// <summary>
        /// Empties the app's container. The app keeps its services for its whole life; the user
        /// profile service looks the repository up in the container when it is finalized, which an
        /// emptied one cannot answer, so the one created is not finalized. A reminders manager
        /// loads its settings in the background (an async void, whose failure ends the process),
        /// so that load ends first, while the container can answer it. A load has ended when it
        /// sets _initComplete (new settings are saved after GetUserReminderSettings can answer
        /// them); a second load begun beside it, such as CheckForRemindersOnLogin's, ends within
        /// milliseconds of the first.
        /// </summary>
        public static void ResetContainer()
        {
            foreach (var reminders in SimpleIoc.Default.GetAllCreatedInstances<IRemindersManager>())
            {
                var initComplete = reminders.GetType().GetProperty("_initComplete", BindingFlags.NonPublic | BindingFlags.Instance);
                SpinWait.SpinUntil(() => (bool?)initComplete?.GetValue(reminders) != false, TimeSpan.FromSeconds(10));
                Thread.Sleep(200);
            }

            foreach (var profile in SimpleIoc.Default.GetAllCreatedInstances<IIdmUserProfileService>())
            {
                GC.SuppressFinalize(profile);
            }

            SimpleIoc.Default.Reset();
        }

        public static string ShippedFile(string path)
        {
            var folder = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(folder, path)))
            {
                folder = Path.GetDirectoryName(folder);
            }
            return Path.Combine(folder, path);
        }
    }

    /// <summary>
    /// An in-memory device service: each call goes to the answer given, by method name; a member
    /// the answer leaves out returns its type's default (a finished task for Task).
    /// </summary>
    public class Device : DispatchProxy
    {
        Func<string, object[], object> answer;

        public static T Make<T>(Func<string, object[], object> answer) where T : class
        {
            var device = Create<T, Device>();
            ((Device)(object)device).answer = answer;
            return device;
        }

        protected override object Invoke(MethodInfo method, object[] args)
        {
            var result = answer(method.Name, args);
            var type = method.ReturnType;
            if (type == typeof(void) || (result != null && type.IsInstanceOfType(result)))
            {
                return result;
            }
            if (type == typeof(Task))
            {
                return Task.CompletedTask;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
            {
                var inner = type.GetGenericArguments()[0];
                return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(inner)
                    .Invoke(null, new[] { inner.IsValueType ? Activator.CreateInstance(inner) : null });
            }
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }
    }
}

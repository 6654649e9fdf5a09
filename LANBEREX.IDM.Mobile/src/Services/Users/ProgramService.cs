/*
 * Handles a user joining and completing a program, and reads program content. JoinProgram logs a
 * content view for the program id from app configuration, creates a weekly reminder and sends
 * analytics events. CompleteProgram deletes reminders of that same reminder type and sends an
 * event. Topic number and completion are worked out from tags on the locally stored user profile,
 * while content lookups go through the injected content services. The reminder manager and
 * analytics service are resolved from the IoC registry on each access.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Common.Mobile.Core.Services.Analytics;
using LANBEREX.IDM.Mobile.Model.Notifications;
using LANBEREX.IDM.Mobile.Services.Content;
using LANBEREX.IDM.Mobile.Managers.Reminders;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using LANBEREX.IDM.Mobile.Resources.Bundles;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using LANBEREX.Docstore.Models;

namespace LANBEREX.IDM.Mobile.Services.Users
{
    public class ProgramService : ServiceBase, IProgramService
    {
        protected readonly IContentSelectorService contentSelectorService;
        protected readonly IContentService contentService;
        /// <summary>
        /// Being expression-bodied, each use runs a fresh registry lookup, and nothing is cached on
        /// the instance.
        /// </summary>
        IRemindersManager ReminderManager => IoCRegistry.Locate<IRemindersManager>();
        IAnalyticsService analyticsService => IoCRegistry.Locate<IAnalyticsService>();

        public ProgramService(IContentSelectorService contentSelectorService, IContentService contentService)
        {
            this.contentSelectorService = contentSelectorService;
            this.contentService = contentService;
        }

        public async Task JoinProgram(IdmUser user)
        {
            IContentSelectorService selector = IoCRegistry.Locate<IContentSelectorService>();
            // The program id comes from a fixed configuration key. The same key is read again for
            // the analytics events in this class.
            ContentItem item = new ContentItem(ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id"));
            if (item != null)
            {
                await selector.LogContentView(item);
            }
            // Setup a one time reminder
            await SetUpOneTimeReminder();

            // Only sent if the content view and the reminder setup both finished without throwing.
            analyticsService.TrackEventInBackground("Joined Program - Scanned QR Code", new Dictionary<string, string> { { "Program ID", ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id") } });   
        }

        public async Task CompleteProgram(IdmUser user)
        {
            // Clear up the one time reminder
            List<Reminder> userReminders = ReminderManager.GetRemindersByType(ReminderTypes.InjectPROReminder);
            // Deletes every reminder of type InjectPROReminder, including any that JoinProgram did
            // not create.
            if (userReminders != null)
            {
                await ReminderManager.DeleteRemindersAsync(userReminders);
            }

            // Runs whether or not any reminders were found.
            analyticsService.TrackEventInBackground("Program Completed", new Dictionary<string, string> { { "Program ID", ConfigBuilder.GetAppConfiguration().GetString("reserved-content-ids-diga-program-id") } });
        }

        /// <summary>
        /// Builds a reminder for 15:50 on Mondays (15 hours plus 50 minutes), labelled with the
        /// program reminder resource string. Its Id is fetched from the reminder manager before it
        /// is created. It starts with an empty NotificationIds list.
        /// </summary>
        private async Task SetUpOneTimeReminder()
        {
            var oneTimeReminder = new Reminder
            {
                TimesOfDay = new System.Collections.ObjectModel.ObservableCollection<TimeSpan> { TimeSpan.FromHours(15) + TimeSpan.FromMinutes(50) },
                DayOfWeek = new System.Collections.ObjectModel.ObservableCollection<DayOfWeek> { DayOfWeek.Monday },
                DayOfWeekStrings = new System.Collections.ObjectModel.ObservableCollection<string> { AppResources.MondayLong },
                ReminderType = ReminderTypes.InjectPROReminder,
                ReminderTypeString = AppResources.ProgramReminderLabel,
                IsEnabled = true,
                Id = await ReminderManager.IncrementAndGetReminderIdAsync(),
                NotificationIds = new List<int>(),
            };

            await ReminderManager.CreateRemindersAsync(new List<Reminder> { oneTimeReminder });

            analyticsService.TrackEventInBackground("Joined Program - Reminder Created", new Dictionary<string, string> { { "Reminder Label", AppResources.ProgramReminderLabel } });
        }


        /// <summary>
        /// A null id returns null without calling the content service.
        /// </summary>
        public async Task<ContentPack> GetProgram(string programContentId)
        {
            if (programContentId != null)
            {
                return await contentService.FindContentById<ContentPack>(programContentId);
            }
            return null;
        }

        /// <summary>
        /// If the found item is not a ProgramTopic, the cast throws InvalidCastException, which is
        /// caught and logged. So a wrong type, a missing item and a lookup failure all return null,
        /// and only the missing case logs a warning.
        /// </summary>
        public async Task<ProgramTopic> GetProgramTopic(string topicId)
        {
            try
            {
                ProgramTopic fullContent = (ProgramTopic)await contentService.FindGenericContentById(topicId);
                if (fullContent != null)
                {
                    return fullContent;
                }
                else
                {
                    Logger.Warn("No program topic found with referenceid: " + topicId);
                }

            }
            catch (Exception e)
            {
                Logger.Error("Error retrieving program topic for the user", e);
            }
            return null;
        }

        /// <summary>
        /// Returns -1 when no tag contains the prefix. A matching tag has every copy of the prefix
        /// removed and the rest parsed, so "de_diga1_topic3" gives "3" and then 3. When several
        /// tags match, the last one wins. A non-numeric rest makes TryParse write 0 into result.
        /// There are no awaits, so it completes synchronously.
        /// </summary>
        public async Task<int> GetCurrentTopicNumber()
        {
            int result = -1;
            string digaProgramTopicTagPrefix = "de_diga1_topic";
            IIdmUserProfileService userService = IoCRegistry.Locate<IIdmUserProfileService>();
            IdmUser user = userService.GetUserDocUnsafe();
            if (user != null && user.Tags != null)
            {
                foreach (var tag in user.Tags)
                {
                    if (tag.Value.Contains(digaProgramTopicTagPrefix))
                    {
                        if (!int.TryParse(tag.Value.Replace(digaProgramTopicTagPrefix, ""), out result))
                        {
                            Console.WriteLine("Program topic tag found but not a number?");
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// The match is exact and case-sensitive, and one matching tag is enough to return true.
        /// The loop keeps scanning after a match, which does not change the result.
        /// </summary>
        public async Task<bool> HasCompletedProgram()
        {
            bool result = false;
            IIdmUserProfileService userService = IoCRegistry.Locate<IIdmUserProfileService>();
            IdmUser user = userService.GetUserDocUnsafe();
            if (user != null && user.Tags != null) 
            {
                foreach (var tag in user.Tags)
                {
                    if (tag.Value.Equals("de_diga1_complete"))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// A null program throws when Curriculum is read. That error is caught and logged like a
        /// lookup failure, and null is returned.
        /// </summary>
        public async Task<TopicPlanGroup> GetCurriculum(ContentPack program)
        {
            try
            {
                TopicPlanGroup fullContent = await contentSelectorService.GetTopicContent(program.Curriculum);
                if (fullContent != null)
                {
                    return fullContent;
                }

            }
            catch (Exception e)
            {
                Logger.Error("Error retrieving curriculums for user", e);
            }
            return null;
        }
    }
}

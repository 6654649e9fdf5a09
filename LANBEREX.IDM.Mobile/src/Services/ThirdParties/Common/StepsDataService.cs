/*
 * Brings one device's stored daily step events in line with the platform's daily readings.
 * SaveThirdPartyReadings loads the stored step events in a date window and keeps only those from
 * this device. It groups them by day. A day with several stored events has all of them deleted
 * and, if the platform has a reading for that day, is replaced by one event holding their sum. A
 * single stored event is deleted, left alone or updated, depending on the platform reading. A
 * second pass creates events for platform days that have nothing stored. All deletes and saves are
 * then awaited, and the method returns true only if any were issued. SaveStepsAsync is a separate
 * path that logs series through ActivityService under the lock.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using static LANBEREX.Docstore.Models.FhirEventObservation;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LANBEREX.Docstore.Internal;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.Common
{
    public class StepsDataService : ThirdPartyBase<StepCountEvent, List<EventTimeseriesLogEntry<int>>>, IStepsDataService
    {
        public StepsDataService() : base()
        {
        }

        private async Task SaveStepsAsync(Dictionary<DateTimeOffset, List<EventTimeseriesLogEntry<int>>> dict, HealthPlatformDevice source)
        {
            await Lock();
            try
            {
                // Each timestamp key's list of entries is logged as one series for that time.
                foreach (var entry in dict)
                {
                    await ActivityService.LogSteps(entry.Value, entry.Key, source, false);
                }

                source.StepsLastSyncTimeStamp = TimeProvider.CurrentDateTime;
                await Repo.SaveAsync(source);
            }
            catch (Exception ex)
            {
                // Unlike the glucose save, the error is logged and swallowed, so callers see no
                // failure.
                LogError($"error while saving step data", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task<bool> SaveThirdPartyReadings(List<HealthPlatformDataModel> thirdPartyDataReadings, HealthPlatformDevice source)
        {
            try
            {
                var activeUser = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocUnsafe();

                if (activeUser == null)
                {
                    // Without a user there is nothing to own new events, so the method reports no
                    // change.
                    return false;
                }

                var stepsDict = GetTimeSeriesDict(thirdPartyDataReadings);

                // The dictionary serves only as an emptiness check; the raw readings drive
                // everything below.
                if (!stepsDict.Any())
                {
                    return false;
                }

                var now = DateTimeOffset.Now;
                var start = now.AddDays(-13);
                // For example, at 15 Mar 10:00 the default window runs from 2 Mar 00:00 to 15 Mar
                // 23:59:59.999, in the local offset.
                start = new DateTimeOffset(start.Year, start.Month, start.Day, 0, 0, 0, now.Offset);

                var end = new DateTimeOffset(now.Year, now.Month, now.Day, 23, 59, 59, 999, now.Offset);

                // A known account start replaces the default start. An account created 40 days ago
                // gives midnight of that day; one created two years ago gives exactly 365 days
                // before now, with the time of day kept.
                if (activeUser.StartDate.HasValue)
                {
                    var past365 = DateTimeOffset.Now + TimeSpan.FromDays(-365);
                    var accountCreationTimeStamp = activeUser.StartDate.Value.ToLocalTime().TrimTime();

                    if (accountCreationTimeStamp > past365)
                    {
                        start = accountCreationTimeStamp;
                    }
                    else
                    {
                        start = past365;
                    }
                }

                var eventsToDelete = new List<StepCountEvent>();
                var eventsToSave = new List<StepCountEvent>();

                // ConfigureAwait(false) lets the rest of the method run off the captured context.
                var samples = await Repo.GetEventsAsync<StepCountEvent>(start, end).ConfigureAwait(false);

                List<IGrouping<DateTimeOffset?, StepCountEvent>> eventGroup = null;

                // Events without a timestamp fall into a group with a null key, and the loop below
                // skips that group.
                eventGroup = samples?.Where(g => g.SourceDeviceDocId == source.Id)
                          .GroupBy(step =>
                          {
                              var result = step.TimeStamp;

                              if (!result.HasValue)
                              {
                                  return default(DateTimeOffset?);
                              }

                              return result.Value.TrimTime();
                          }).ToList();

                if (eventGroup != null)
                {
                    //Deal with duplicates
                    foreach (var duplicates in eventGroup)
                    {
                        var dateTimeStamp = duplicates.Key;

                        if (!dateTimeStamp.HasValue)
                        {
                            continue;
                        }

                        // Two or more stored events for the same day are all deleted. If the
                        // platform has a value for that day, one event holding their total is
                        // saved.
                        if (duplicates.Count() > 1)
                        {
                            // Missing values count as 0; for example, stored values of 3000 and
                            // 4500 give 7500.
                            var totalVal = duplicates.Sum(step => step.GetValue().GetValueOrDefault());

                            foreach (var eachDup in duplicates)
                            {
                                eventsToDelete.Add(eachDup);
                            }

                            //Compare to third party event
                            var matchIntPartEvent = thirdPartyDataReadings.FirstOrDefault(read => read.TimeStamp.TrimTime() == dateTimeStamp);

                            // The replacement is saved whether or not the platform value matches
                            // the total.
                            if (matchIntPartEvent?.Reading != null)
                            {
                                var eventtosave = new StepCountEvent(activeUser, dateTimeStamp.Value, source);
                                // The new event takes the stored total plus the platform reading's
                                // timestamp and hourly breakdown.
                                eventtosave.SetValue((int)totalVal, matchIntPartEvent.TimeStamp, matchIntPartEvent.HourlyActivityBreakdown);

                                eventsToSave.Add(eventtosave);
                            }
                        }
                        else
                        {
                            var matchedDoc = duplicates.FirstOrDefault();

                            if (matchedDoc != null)
                            {
                                //Get third party data.
                                var matchedThirdPartyEvent = thirdPartyDataReadings.FirstOrDefault(read => read.TimeStamp.TrimTime() == dateTimeStamp);

                                if (matchedThirdPartyEvent == null)
                                {
                                    // A stored day with no platform reading is removed.
                                    eventsToDelete.Add(matchedDoc);
                                }
                                else
                                {
                                    //If no diff do nothing.
                                    if (matchedThirdPartyEvent?.Reading != null && matchedThirdPartyEvent.Reading.Value == matchedDoc.GetValue()) continue;

                                    var val = matchedThirdPartyEvent?.Reading?.Value ?? 0;
                                    var timeStamp = matchedThirdPartyEvent?.TimeStamp ?? dateTimeStamp.Value;

                                    // An inactive stored event is not reused; a fresh event for
                                    // the day replaces it.
                                    if(!matchedDoc.IsStatusActive)
                                    {
                                        matchedDoc = new StepCountEvent(activeUser, dateTimeStamp.Value, source);
                                    }

                                    // matchedThirdPartyEvent is non-null on this branch, so
                                    // reading its breakdown is guarded by the check above.
                                    matchedDoc.SetValue((int)val, timeStamp, matchedThirdPartyEvent.HourlyActivityBreakdown);

                                    eventsToSave.Add(matchedDoc);
                                }
                            }
                        }
                    }
                }

                // This second pass only creates events for days that have no stored group; days
                // handled above are skipped by the check at 330.
                foreach (var eachThirdPartyActivity in thirdPartyDataReadings)
                {
                    StepCountEvent eventToSave = null;

                    // The timestamp is trimmed and made local so that it compares with the window
                    // bounds and with the group keys.
                    var targetTimestamp = eachThirdPartyActivity.TimeStamp.TrimTime().ToLocalTime();

                    if (targetTimestamp < start || targetTimestamp > end)
                    {
                        continue;
                    }

                    if (eventGroup == null || !eventGroup.Any(g => g.Key.HasValue && g.Key.Value.ToLocalTime() == targetTimestamp))
                    {
                        eventToSave = new StepCountEvent(activeUser, targetTimestamp, source);
                    }

                    if(eventToSave != null)
                    {
                        // An event created on this pass is filled in only when its current value
                        // differs from the platform value.
                        if(eventToSave.GetValue() != eachThirdPartyActivity.Reading.Value)
                        {
                            if (!eventToSave.IsStatusActive)
                            {
                                eventToSave = new StepCountEvent(activeUser, targetTimestamp, source);
                            }

                            // The cast to int drops any fractional part, so 1234.9 becomes 1234.
                            eventToSave.SetValue((int)eachThirdPartyActivity.Reading.Value, eachThirdPartyActivity.TimeStamp, eachThirdPartyActivity.HourlyActivityBreakdown);

                            eventsToSave.Add(eventToSave);
                        }
                    }
                }

                // ToList starts every delete call here, and the next line starts every save call,
                // before either group is awaited.
                var deleteTasks = eventsToDelete.Select(step => Repo.DeleteAsync(step, activeUser.Id)).ToList();

                var saveTasks = eventsToSave.Select(step => Repo.SaveAsync(step)).ToList();

                if(!deleteTasks.Any() && !saveTasks.Any())
                {
                    // Returns false when nothing differs, so callers can skip follow-up work.
                    return false;
                }

                if(deleteTasks.Any())
                {
                    await Task.WhenAll(deleteTasks);
                }

                if(saveTasks.Any())
                {
                    await Task.WhenAll(saveTasks);
                }

                return true;
            }
            catch (Exception ex)
            {
                LogError($"error while saving steps readings", ex);
            }

            return false;
        }

        protected override bool IsReadingChanged(StepCountEvent eventDoc, List<EventTimeseriesLogEntry<int>> reading)
        {
            // The day's series is summed and compared with the stored value, where a missing value
            // counts as 0. For example, entries of 100 and 250 against a stored 350 mean no
            // change.
            var sum = (decimal)reading.Sum(x => x.Value);

            if (sum != eventDoc.GetValue().GetValueOrDefault())
            {
                return true;
            }

            return false;
        }

        protected override Task<bool> DeleteEvent(string docId)
        {
            return ActivityService.DeleteSteps(docId);
        }

        protected override Task<bool> DeleteEvent(string docId, DateTimeOffset dateTime)
        {
            // The date is ignored because step deletion needs only the document id.
            return DeleteEvent(docId);
        }
    }
}

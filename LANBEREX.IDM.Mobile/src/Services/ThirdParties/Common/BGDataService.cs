/*
 * Saves blood glucose readings from a health platform device. SaveThirdPartyReadings loads the
 * entries already logged for the last two weeks and maps them to GlucoseEvent objects. It then
 * passes them to the base IsAnythingChanged, which deletes stored entries that have no reading at
 * the same time. If nothing is stored in that window, or anything changed, every reading goes to
 * SaveBGAsync. SaveBGAsync batches the readings by calendar month, logs the batches, and then
 * stamps and saves the device.
 */
using LANBEREX.Common.Mobile.Core;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Fhir;
using LANBEREX.Docstore.Models;
using LANBEREX.IDM.Mobile.Services.Users;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LANBEREX.IDM.Mobile.Services.ThirdParties.Common
{
    public class BGDataService : ThirdPartyBase<GlucoseEvent, HealthPlatformDataModel>, IBGDataService
    {
        public BGDataService() : base()
        {
        }

        protected override bool IsReadingChanged(GlucoseEvent eventDoc, HealthPlatformDataModel reading)
        {
            // The stored value is asked for in the reading's own unit, so both sides of the
            // inequality use the same unit.
            return reading.Reading != eventDoc.GetValueAsQuantity(reading.Reading.TheUnit());
        }

        private async Task SaveBGAsync(List<HealthPlatformDataModel> healthdataReadings, HealthPlatformDevice source)
        {
            // Lock is paired with ReleaseLock in the finally block, so the release still runs when
            // a batch or the device save throws.
            await Lock();
            try
            {
                // Display is set here so that the Repo.SaveAsync call at the end stores it.
                source.Display = BGDeviceDisplay.Blood.ToString();

                // For example, readings on 30 Jan and 2 Feb form two groups, which means two
                // LogAsync calls.
                var readingGroups = healthdataReadings.GroupBy(x => new { x.TimeStamp.Year, x.TimeStamp.Month }).ToList();

                var saveTasks = new List<Task>();

                if (readingGroups != null && readingGroups.Any())
                {
                    foreach (var readingGroup in readingGroups)
                    {
                        // The first reading's timestamp stands for the whole batch's month.
                        var dayMonthTimeStamp = readingGroup.First().TimeStamp;

                        var bgLog = new List<BloodGlucoseLogEntry>();

                        foreach (var reading in readingGroup)
                        {
                            bgLog.Add(new BloodGlucoseLogEntry()
                            {
                                DateTime = reading.TimeStamp,
                                Quantity = reading.Reading
                            });
                        }

                        // The LogAsync tasks are started without being awaited, so all month
                        // batches run together.
                        saveTasks.Add(BGEventDataService.LogAsync(bgLog, dayMonthTimeStamp, source));
                    }
                }

                // Errors from any batch or from the device save end up in the catch below, are
                // logged and passed on to the caller.
                await Task.WhenAll(saveTasks);

                // The sync time is set only after all month batches have finished.
                source.BgLastSyncTimeStamp = TimeProvider.CurrentDateTime;

                await Repo.SaveAsync(source);
            }
            catch(Exception ex)
            {
                LogError($"error while saving BG records", ex);
                // A bare throw keeps the stack trace; SaveThirdPartyReadings catches it and
                // returns false.
                throw;
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task<bool> SaveThirdPartyReadings(List<HealthPlatformDataModel> readings, HealthPlatformDevice source)
        {
            try
            {
                var dict = GetTimeSortedDict(readings);

                if (!dict.Any())
                {
                    // Empty input returns false before anything is fetched.
                    return false;
                }

                var (start, end) = GetStartEndLastTwoWeeks();

                var past2WeeksEntries = await BGEventDataService.GetAsync(start, end, source);
                if (past2WeeksEntries == null
                    || !past2WeeksEntries.Any())
                {
                    // When nothing is stored in the window, all readings are saved and the call
                    // reports a change.
                    await SaveBGAsync(readings, source);

                    return true;
                }

                var activeUser = IoCRegistry.Locate<IIdmUserProfileService>().GetUserDocUnsafe();

                //map it
                var glucoseevents = new List<GlucoseEvent>();

                foreach (var entry in past2WeeksEntries)
                {
                    var glucoseevententry = new GlucoseEvent(activeUser, entry.DateTime);
                    // The stored Id is copied so that DeleteEvent in IsAnythingChanged can remove
                    // this exact entry.
                    glucoseevententry.Id = entry.Id;

                    // Stored quantities are converted to mg/dL here; IsReadingChanged converts
                    // them back to each reading's unit.
                    glucoseevententry.SetValueMilligramsPerDeciliterNoType(entry.Quantity.ConvertTo(UnitOfMeasure.MilligramsPerDeciliter).Value, glucoseevententry.TimeStamp.Value);

                    glucoseevents.Add(glucoseevententry);
                }

                // Before this returns, it may already have deleted stored entries that have no
                // reading at the same timestamp.
                var isAnythingChanged = await IsAnythingChanged(dict, glucoseevents, source);

                if (isAnythingChanged)
                {
                    // Every reading is saved again, not only the ones that changed.
                    await SaveBGAsync(readings, source);
                }

                return isAnythingChanged;
            }
            catch (Exception ex)
            {
                LogError($"error while saving BG records", ex);
            }

            return false;
        }

        protected override Task<bool> DeleteEvent(string docId)
        {
            // The base IsAnythingChanged calls only the overload that takes a date, so that path
            // never reaches this one.
            throw new NotSupportedException();
        }

        protected override Task<bool> DeleteEvent(string docId, DateTimeOffset dateTime)
        {
            return BGEventDataService.DeleteAsync(docId, dateTime);
        }
    }
}

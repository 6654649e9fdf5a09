/*
 * Keeps the current user's profile document, its lookup document and the device record in step
 * with the local document store, and edits them for onboarding, tags, authentication and deletion.
 * Reads go through caches of the user and lookup documents, guarded by a one-slot semaphore.
 * Writers hold the base class's Lock and then call GetUserDoc, which takes the semaphore only for
 * the read; where both are held, Lock is taken first. GetUserDoc hands back the cached instance
 * itself, so writers change it in place and then save it. Store change listeners are registered
 * once a user is found, and they either swap in newer revisions or clear the caches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using GalaSoft.MvvmLight.Ioc;
using LANBEREX.Common.Mobile.Services;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Models;
using System.Threading;
using Microsoft.Extensions.Logging;
using LANBEREX.IDM.Mobile.Utils;
using LANBEREX.IDM.Mobile.Utils.MVVMLight;

namespace LANBEREX.IDM.Mobile.Services.Users {
    public class IdmUserProfileService : ServiceBase, IIdmUserProfileService {
        /// <summary>
        /// One slot, so only one holder at a time guards _cachedUser, _unsafeCachedUser and
        /// _cachedUserLookup. SemaphoreSlim is not reentrant, so code that already holds it must
        /// not call GetUserDoc or GetUserLookup, because those would wait on it again; such code
        /// uses DoGetUserLookup and Repo directly instead.
        /// </summary>
        readonly SemaphoreSlim _getUserSemaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Virtual, like ReleaseGetUserLock; each await of this must be matched by exactly one
        /// release in a finally block.
        /// </summary>
        protected virtual async Task LockGetUser()
        {
            // ConfigureAwait(false) lets the holder continue on any thread instead of the captured
            // context.
            await _getUserSemaphore.WaitAsync().ConfigureAwait(false);
        }
        
        protected virtual void ReleaseGetUserLock()
        {
            _getUserSemaphore.Release();
        }


        /// <summary>
        /// Display size read once from SystemInfoService and reused by GetEnvironmentDetails; null
        /// means it has not been read yet.
        /// </summary>
        int? _windowBoundsWidth = null;
        int? _windowBoundsHeight = null;

        /// <summary>
        /// Tokens for the two change listeners. An empty list is the signal that they still need
        /// registering, so they are added at most once per instance, and the finalizer removes
        /// them.
        /// </summary>
        readonly List<RepoChangeListenerToken> _docChangedListenerTokens =
            new List<RepoChangeListenerToken>();

        /// <summary>
        /// The instance GetUserDoc returns and writers edit; null means the next GetUserDoc reloads
        /// it from the store.
        /// </summary>
        IdmUser _cachedUser = null;
        /// <summary>
        /// Last non-null user seen, returned by GetUserDocUnsafe without the semaphore. Unlike
        /// _cachedUser, it is not cleared when a change batch drops the cache; only
        /// ConfigureUserPreload and DoDeleteUser reset it.
        /// </summary>
        IdmUser _unsafeCachedUser = null;
        UserLookup _cachedUserLookup = null;

        public IdmUserProfileService()
        {
        }
        /// <summary>
        /// Runs when the instance is collected and detaches both listeners, so the store no longer
        /// calls this instance's handlers.
        /// </summary>
        ~IdmUserProfileService()
        {
            if (_docChangedListenerTokens != null)
                foreach (var t in _docChangedListenerTokens)
                    Repo.RemoveDocumentChangeListener(t);
            _docChangedListenerTokens?.Clear();
        }

        /// <summary>
        /// async void so it can serve as a store callback. It waits for the semaphore, so a change
        /// that arrives during a load is applied after GetUserDoc finishes; exceptions are logged
        /// here because no caller can observe them.
        /// </summary>
        async void OnUserDocChanged(object sender, RepoQueryChangedEventArgs<IdmUser> e)
        {
            await LockGetUser();
            try
            {
                if (e?.Results != null)
                {
                    // Null when the batch has no entry for the cached id, which clears _cachedUser
                    // and forces a store read on the next GetUserDoc; _unsafeCachedUser keeps the
                    // last non-null copy.
                    _cachedUser = OnCachedDocChanged(_cachedUser, e);
                    if (_cachedUser != null) _unsafeCachedUser = _cachedUser;
                }
            }
            catch (Exception ex)
            {
                LogError("Error while handling OnUserDocChanged in IdmUserProfileService", ex);
            }
            finally
            {
                ReleaseGetUserLock();
            }
        }

        async void OnUserLookupChanged(object sender, RepoQueryChangedEventArgs<UserLookup> e)
        {
            await LockGetUser();
            try
            {
                if (e?.Results != null)
                {
                    // Same rule as for the user: a batch without the cached lookup's id clears it,
                    // and DoGetUserLookup reloads it the next time it is asked.
                    _cachedUserLookup = OnCachedDocChanged(_cachedUserLookup, e);
                }
            }
            catch (Exception ex)
            {
                LogError("Error while handling OnUserLookupChanged in IdmUserProfileService", ex);
            }
            finally
            {
                ReleaseGetUserLock();
            }
        }

        /// <summary>
        /// Returns null when nothing is cached or the batch has no entry for the cached id;
        /// otherwise it returns whichever of the two Newer picks.
        /// </summary>
        T OnCachedDocChanged<T>(T cachedDoc, RepoQueryChangedEventArgs<T> e) where T : DocBaseModel, new()
        {
            // KeyValuePair is a struct, so FirstOrDefault yields a pair with a null Key when
            // nothing matches. The type pattern therefore always matches, and the Key test is what
            // detects the miss.
            if (cachedDoc != null &&
                e.Results.FirstOrDefault(kvp => kvp.Key == cachedDoc.Id) is KeyValuePair<string, T> found &&
                found.Key != null)
            {
                return Newer(found.Value, cachedDoc);
            }

            return null;
        }

        /// <summary>
        /// A copy read from the store (a live query's result, which arrives some time after the
        /// query ran, or GetUserDocSync's read, which takes no lock) takes the cached one's place
        /// only when it is of a newer revision: the cached copy is the one this service's writers
        /// change and save, so a copy read at its revision or an older one would put back what
        /// they saved since, and the next save from it would drop it.
        /// </summary>
        static T Newer<T>(T read, T cached) where T : DocBaseModel
        {
            // Worked cases with a cached Rev of "3-a": a read of "4-b" gives read; "3-c" also
            // gives read, because a different revision of the same generation counts; "3-a" or
            // "2-d" gives cached. A null read, a cached copy without Rev, or a different Id
            // returns read, so a null read clears the cache.
            return read == null || cached?.Rev == null || read.Id != cached.Id ||
                   (read.Rev != cached.Rev && Generation(read.Rev) >= Generation(cached.Rev))
                ? read
                : cached;
        }

        /// <summary>
        /// Takes the number before the first dash, so "12-xyz" gives 12. A null revision or a
        /// non-numeric prefix gives 0, so such a read wins only against a cached generation of 0.
        /// </summary>
        static int Generation(string revision) =>
            int.TryParse(revision?.Split('-')[0], out var generation) ? generation : 0;

        /// <summary>
        /// Reads without waiting on the semaphore; the result can be stale, and it is null before
        /// the first successful GetUserDoc.
        /// </summary>
        public IdmUser GetUserDocUnsafe()
        {
            return _unsafeCachedUser;
        }
        /// <summary>
        /// Returns the lookup cache without waiting on the semaphore; it stays null until a lookup
        /// has been read.
        /// </summary>
        public UserLookup GetUserLookupUnsafe()
        {
            return _cachedUserLookup;
        }
        /// <summary>
        /// Runs without taking _getUserSemaphore, so it can overwrite _cachedUserLookup, and
        /// _cachedUser with a newer revision, while an async load holds the lock. Unlike GetUserDoc
        /// it never sets _unsafeCachedUser.
        /// </summary>
        public IdmUser GetUserDocSync()
        {
            IdmUser user = null;
            try
            {
                // Reads the store synchronously on the calling thread, unlike DoGetUserLookup,
                // which moves the read to the thread pool.
                var lookuplist = Repo.GetAllDocumentsOfType<UserLookup>(Int32.MaxValue)?.ToList();
                if (lookuplist.Count > 1)
                {
                    try
                    {
                        // Thrown and caught at once so LogError receives an exception object that
                        // carries the document count in Data; execution then continues.
                        throw new Exception("Multiple UserLookup Documents Detected")
                        {
                            Data = { { "count", lookuplist.Count } }
                        };
                    }
                    catch (Exception mex)
                    {
                        LogError(mex.Message, mex);
                    }

                    // Puts the most recently modified lookup first, and a lookup without
                    // ModifiedOn sorts as tick 0, so it comes last. Example: lookups modified at
                    // ticks 500, null and 900 end up in the order 900, 500, null.
                    lookuplist = lookuplist
                        .OrderByDescending(ul => ul.ModifiedOn?.UtcTicks ?? 0).ToList();
                }

                // Replaces the lookup cache unconditionally, even with null.
                _cachedUserLookup = lookuplist.FirstOrDefault();
                if (_cachedUserLookup != null)
                {
                    user = Repo.Get<IdmUser>(_cachedUserLookup.IdmUserId);
                    if (user == null)
                        LogError("idm user is null", new List<string> { _cachedUserLookup.IdmUserId }, null);
                }
                else
                {
                    // This should not happen on a production system... means preload probably failed.
                    Logging.Warn("User Lookup null");
                }
            }
            catch (Exception ex)
            {
                LogError("Error getting user", ex);
            }
            finally
            {
                // Sits in finally so it also runs after a failure part-way through, but it
                // registers the listeners only when a user was found and none are registered yet.
                if (user != null && !_docChangedListenerTokens.Any())
                {
                    _docChangedListenerTokens.Add(Repo.AddDocumentChangeListener<IdmUser>(null, OnUserDocChanged));
                    _docChangedListenerTokens.Add(Repo.AddDocumentChangeListener<UserLookup>(null,
                        OnUserLookupChanged));
                }

                // Newer with a null user returns null, so a read that finds no user here also
                // clears _cachedUser.
                _cachedUser = Newer(user, _cachedUser);
            }

            return user;
        }

        /// <summary>
        /// Returns the cached instance itself when there is one, so callers that edit and save it
        /// are changing the cache too.
        /// </summary>
        public async Task<IdmUser> GetUserDoc()
        {
            await LockGetUser();
            // Seeded with the cache so finally keeps it if loading throws. Loading is reached only
            // when the cache was null, so a failure leaves both null.
            IdmUser result = _cachedUser;
            try
            {
                // The early return still runs finally, which stores the same object again,
                // refreshes _unsafeCachedUser and registers the listeners if needed.
                if (_cachedUser != null)
                    return _cachedUser;

                IdmUser user = null;
                // May return the cached lookup. The semaphore is already held here, so the Do
                // variant is used instead of GetUserLookup.
                var lookup = await DoGetUserLookup();
                if (lookup != null)
                {
                    user = await Repo.GetAsync<IdmUser>(lookup.IdmUserId);
                    if (user == null)
                        LogError("idm user is null", new List<string> { lookup.IdmUserId }, null);
                }
                else
                {
                    // This should not happen on a production system... means preload probably failed.
                    Logging.Warn("User Lookup null");
                }
                result = user;
            }
            catch (Exception ex)
            {
                LogError("Error getting user", ex);
            }
            finally
            {
                if (result != null)
                {
                    _unsafeCachedUser = result;
                    if (!_docChangedListenerTokens.Any())
                    {
                        _docChangedListenerTokens.Add(Repo.AddDocumentChangeListener<IdmUser>(null, OnUserDocChanged));
                        _docChangedListenerTokens.Add(Repo.AddDocumentChangeListener<UserLookup>(null,
                            OnUserLookupChanged));
                    }
                }

                // Stores null too, so a missing lookup or user leaves the cache empty and the next
                // call reads the store again.
                _cachedUser = result;
                ReleaseGetUserLock();
            }

            return result;
        }

        /// <summary>
        /// Waits for Lock and then the semaphore, the same order UpdateAuthenticationStatus uses,
        /// and clears all three caches so the next read goes to the store; it always returns null.
        /// </summary>
        public async Task<UserLookup> ConfigureUserPreload(string userlookupId)
        {
            await Lock();
            await LockGetUser();
            try
            {
            }
            finally
            {
                _unsafeCachedUser = null;
                _cachedUser = null;
                _cachedUserLookup = null;
                ReleaseGetUserLock();
                ReleaseLock();
            }

            return null;
        }

        /// <summary>
        /// Logs a failed read and returns null instead of throwing. Passing useCached as false
        /// forces a store read, which also replaces the lookup cache.
        /// </summary>
        public async Task<UserLookup> GetUserLookup(bool useCached = true)
        {
            await LockGetUser();
            try
            {
                return await DoGetUserLookup(useCached);
            }
            catch(Exception ex)
            {
                LogError("Error getting user", ex);
            }
            finally
            {
                ReleaseGetUserLock();
            }
            return null;
        }
        
        /// <summary>
        /// The caller must hold the semaphore, since this reads and writes _cachedUserLookup;
        /// GetUserLookup, GetUserDoc and UpdateAuthenticationStatus all hold it.
        /// </summary>
        async Task<UserLookup> DoGetUserLookup(bool useCached = true)
        {
            if (useCached && _cachedUserLookup != null)
                return _cachedUserLookup;
            
            // Runs the synchronous store query on the thread pool.
            var lookuplist = await Task.Run(() => Repo.GetAllDocumentsOfType<UserLookup>(Int32.MaxValue)?.ToList());
            if (lookuplist == null || !lookuplist.Any())
                return _cachedUserLookup = null;
            if (lookuplist.Count > 1)
            {
                try
                {
                    throw new Exception("Multiple UserLookup Documents Detected")
                    {
                        Data = { { "count", lookuplist.Count } }
                    };
                }
                catch (Exception ex)
                {
                    LogError(ex.Message, ex);
                }

                // Same ordering as GetUserDocSync: the newest ModifiedOn wins, and the other
                // lookups are ignored but not deleted.
                lookuplist = lookuplist
                    .OrderByDescending(ul => ul.ModifiedOn?.UtcTicks ?? 0).ToList();
            }

            return _cachedUserLookup = lookuplist.FirstOrDefault();
        }
        
        /// <summary>
        /// True when there is no user, when onboarding completion is unset or is one of the
        /// DateTimeOffset extremes, or when the user is not Authenticated. Only a fully onboarded,
        /// authenticated user gives false.
        /// </summary>
        public async Task<bool> IsNewUser()
        {
            // Because the preload has been updated to preload a user, we can't always assume because a user exists that they are not a new user.
            var user = await GetUserDoc();
            if (user == null)
                return true;
            if (user.OnboardingCompletedOn == null ||
                user.OnboardingCompletedOn == DateTimeOffset.MaxValue ||
                user.OnboardingCompletedOn == DateTimeOffset.MinValue)
                return true;

            // Detect legacy anonymous user.
            if (user.AuthType != IdmUser.IdmAuthType.Authenticated)
            {
                LogWarning("Legacy anonymous user detected");
                return true;
            }
            return false;
        }

        /// <summary>
        /// Takes no Lock. The forced fresh read replaces the lookup cache with the copy edited
        /// here, so later cached reads return the saved value. Unlike most methods here, it throws
        /// instead of logging when no lookup exists.
        /// </summary>
        public async Task UpdateCaldaraUserProvision(string caldaraUserProvision)
        {
            var lookup = await GetUserLookup(false);
            if (lookup == null)
            {
                throw new InvalidOperationException("No user lookup to store the Caldara provisioning on");
            }

            lookup.CaldaraUserProvision = caldaraUserProvision;
            await Repo.SaveAsync(lookup);
        }

        /// <summary>
        /// Records only the first start time, so once OnboardingStartedOn is set, later calls
        /// change nothing. The user edited is the cached instance, so _cachedUser does not need
        /// reassigning after the save.
        /// </summary>
        public async Task UpdateOnboardingStart(DateTimeOffset time)
        {
            await Lock();
            try
            {
                var user = await GetUserDoc();
                if (user != null)
                {
                    if (user.OnboardingStartedOn == null)
                    {
                        user.OnboardingStartedOn = time;
                        await Repo.SaveAsync<IdmUser>(user);
                    }                    
                }
            }
            catch(Exception ex)
            {
                LogError("Error updating onboarding start",ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Same first-write-wins rule for the completion time, which is the value IsNewUser checks.
        /// </summary>
        public async Task UpdateOnboardingCompleted(DateTimeOffset time)
        {
            await Lock();
            try
            {
                var user = await GetUserDoc();
                if (user != null)
                {
                    if (user.OnboardingCompletedOn == null)
                    {
                        user.OnboardingCompletedOn = time;
                        await Repo.SaveAsync<IdmUser>(user);
                    }
                }
            }
            catch (Exception ex)
            {
                LogError("Error updating onboarding complete",ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task UpdateNickName(string nickName)
        {
            await Lock();
            try
            {
                var user = await GetUserDoc();
                if (user == null)
                {
                    Logging.Warn("User doc was null when attempting to set user nickname");
                    return;
                }
                user.NickName = nickName?.Trim();
                if ((nickName?.Trim().EndsWith("@bd", StringComparison.InvariantCultureIgnoreCase) == true))
                    user.UserType = IdmUser.IdmUserType.Debug;
                await Repo.SaveAsync<IdmUser>(user);
            }
            catch(Exception ex)
            {
                LogError("Error updating nickname", ex);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Goes through the retrying multi-tag path.
        /// </summary>
        public async Task AddUserProfileTag(IdmUser.Tag tag)
        {            
            await AddUserProfileTags(new List<IdmUser.Tag>() {tag});
        }
        
        /// <summary>
        /// Adds one tag with AddTag's second argument set to true, whereas AddUserProfileTags sets
        /// it only for some types. Gender and a1c tags also update the gender field or store an
        /// A1cEvent. Failures are logged and not retried.
        /// </summary>
        public async Task AddUserProfileTagMulti(IdmUser.Tag tag)
        {
            try
            {
                await Lock();
                var user = await GetUserDoc();
                user.AddTag(tag, true);
                switch (tag.Type)
                {
                    case "gender":
                        // commit is false because this method already holds Lock and saves the
                        // user below.
                        await UpdateGenderByTag(user, tag, false);
                        break;
                    case "a1c":
                        await UpdateA1cByTag(user, tag);
                        break;
                }
                await Repo.SaveAsync(user);
                _cachedUser = user;
            }
            catch (Exception e)
            {
                Logging.Error("Error updating profile tags" + e.Message);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Tries up to 10 times. Each try takes Lock, edits the cached user and saves it; any
        /// exception releases Lock and starts the next try. After 10 failures only an error is
        /// logged, and nothing is thrown.
        /// </summary>
        public async Task AddUserProfileTags(List<IdmUser.Tag> tags)
        {
            if (tags == null || tags.Count == 0)
                return;
            
            bool success = false;
            int numTries = 0;
            while (numTries < 10 && !success)
            {
                try
                {
                    numTries++;
                    await Lock();
                    var user = await GetUserDoc();

                    foreach (var tag in tags)
                    {
                        if (tag == null)
                        {
                            Logging.Error("Error found a null tag" + tags?.ToString());
                            continue;
                        }
                        // Skips a tag when any existing tag's value contains its value as a
                        // substring, not only when the two are equal. With an existing value
                        // "abc", for example, a new tag valued "b" is not added.
                        if (user.Tags.Any(x => x.Value.Contains(tag.Value)) == false)
                        {
                            // The second AddTag argument is true only for the types other, food,
                            // plan and program.
                            user.AddTag(tag, tag.Type == "other" || tag.Type == "food" || tag.Type == "plan" || tag.Type == "program");
                            var programService = IoCRegistry.Locate<IProgramService>();
                            switch (tag.Type)
                            {
                                case "gender":
                                    await UpdateGenderByTag(user, tag, false);
                                    break;
                                case "a1c":
                                    await UpdateA1cByTag(user, tag);
                                    break;
                            }
                        }
                    }
                    await Repo.SaveAsync(user);
                    success = true;
                    _cachedUser = user;
                }
                catch (Exception e)
                {
                    Logging.Error("Error updating profile tags" + e.Message + tags?.ToString());
                }
                finally
                {
                    ReleaseLock();
                }
            }

            if (!success)
            {
                LogError("Error updating profile tags, could not save document");
            }
        }

        /// <summary>
        /// Replaces every existing tag of the first given tag's type with the given list. For
        /// example, existing [color:red, size:m] and input [color:blue, color:green] become
        /// [size:m, color:blue, color:green]. Input tags of any other type are appended without
        /// removing anything.
        /// </summary>
        public async Task AddUpdateUserProfileMultipleChoiceTags(List<IdmUser.Tag> tags)
        {
            if (tags == null || tags.Count == 0)
                return;

            await Lock();
            try
            {
                var user = await GetUserDoc();

                var usableTags = user.Tags.ToList();
                usableTags.RemoveAll(t => t.Type == tags[0].Type);
                usableTags.AddRange(tags);
                user.Tags = usableTags;
                await Repo.SaveAsync(user);
                _cachedUser = user;
            }
            catch(Exception ex)
            {
                LogError("Error updating profile tags", ex);                
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Builds the device description; when SystemInfoService is null, only Locale and UtcOffset
        /// are filled.
        /// </summary>
        EnvironmentDetails GetEnvironmentDetails()
        {
            EnvironmentDetails deets = new EnvironmentDetails();

            if (SystemInfoService != null)
            {
                string osName = SystemInfoService.GetOsName();
                // A null OS name gives Unknown, "Android" in any case gives Android, and every
                // other name gives iOS.
                if (osName == null)
                    deets.Platform = EnvironmentDetails.EnvironmentPlatform.Unknown;
                else
                    deets.Platform = string.Equals(osName, "Android", StringComparison.OrdinalIgnoreCase)
                        ? EnvironmentDetails.EnvironmentPlatform.Android
                        : EnvironmentDetails.EnvironmentPlatform.iOS;
                deets.AppName = SystemInfoService.GetApplicationName();
                
                deets.OSVersion = SystemInfoService.GetOsVersion();
                deets.AppVersion = SystemInfoService.GetApplicationVersion();
                // Any exception while reading the display leaves the window bounds at their
                // defaults.
                try
                {
                    // The first reads are cached. If a cached dimension is below 1, fresh values
                    // go into the details on every call, but the cache is not updated.
                    if (_windowBoundsHeight == null)
                        _windowBoundsHeight = SystemInfoService.GetDisplayHeightPixels();
                    if (_windowBoundsWidth == null)
                        _windowBoundsWidth = SystemInfoService.GetDisplayWidthPixels();
                    if (_windowBoundsWidth.Value < 1 || _windowBoundsHeight.Value < 1)
                    {
                        deets.WindowBoundsWidth = SystemInfoService.GetDisplayWidthPixels();
                        deets.WindowBoundsHeight = SystemInfoService.GetDisplayHeightPixels();
                    }                        
                    else
                    {
                        deets.WindowBoundsWidth = _windowBoundsWidth.Value;
                        deets.WindowBoundsHeight = _windowBoundsHeight.Value;
                    }
                }
                catch {}

                deets.Model = $"{SystemInfoService.GetDeviceModel()} / {SystemInfoService.GetDeviceBrand()}";
                deets.DeviceManufacturer = SystemInfoService.GetDeviceManufacturer();
                deets.DeviceId = SystemInfoService.GetDeviceId();
                deets.Carrier = SystemInfoService.GetDeviceCarrier();
            }

            deets.Locale = Localize?.GetCurrentCultureInfo()?.Name;
            // Local offset in milliseconds; for example, UTC+02:00 gives 7200000.
            // UpdateEnvironmentData compares this with the stored time zone.
            deets.UtcOffset = DateTimeOffset.Now.Offset.TotalMilliseconds;
            return deets;
        }

        /// <summary>
        /// Maps a1c tag values to a user-reported range with bounds of 7 and 9: high is at least 9,
        /// medium is 7 to 9, and low is at most 7. Any other value creates nothing.
        /// </summary>
        Task UpdateA1cByTag(IdmUser user, IdmUser.Tag tag)
        {
            int badHigh = 9;
            int badMedium = 7;
            
            A1cEvent evt = new A1cEvent(user, A1cEvent.A1cMeasurementType.UserReported, DateTimeOffset.UtcNow.Ticks.ToString());
            bool validA1c = false;
            try
            {
                switch (tag.Value)
                {
                    case "a1c_high":
                        evt.ValueRange = new A1cEvent.A1cRange()
                        {
                            Min = badHigh,
                        };
                        validA1c = true;
                        break;
                    case "a1c_medium":                        
                        evt.ValueRange = new A1cEvent.A1cRange()
                        {
                            Min = badMedium,
                            Max = badHigh
                        };
                        validA1c = true;
                        break;
                    case "a1c_low":
                        
                        evt.ValueRange = new A1cEvent.A1cRange()
                        {
                            Max = badMedium
                        };
                        validA1c = true;
                        break;
                }

                if (validA1c)
                    return Repo.SaveAsync(evt);
            }
            catch(Exception ex)
            {
                LogError("Error creating A1cEvent from tag", ex);
            }
            return Task.CompletedTask;
        }

        /// <summary>
        /// Unknown values leave Gender unchanged. With commit true, it takes Lock and saves on its
        /// own; callers in this file that already hold Lock pass false and save the user
        /// themselves.
        /// </summary>
        async Task UpdateGenderByTag(IdmUser user, IdmUser.Tag tag, bool commit = true)
        {            
            switch (tag.Value)
            {
                case "gender_male":
                    user.Gender = IdmUser.IdmGender.Male;
                    break;
                case "gender_female":
                    user.Gender = IdmUser.IdmGender.Female;
                    break;
                case "gender_noanswer":
                    user.Gender = IdmUser.IdmGender.Unknown;
                    break;
            }

            if (commit)
            {
                try
                {
                    await Lock();
                    await Repo.SaveAsync(user);
                    _cachedUser = user;
                }
                catch(Exception ex)
                {
                    LogError("Could not save user profile.", ex);
                }
                finally
                {
                    ReleaseLock();
                }
            }
        }

        /// <summary>
        /// Deletes only the first document of the type that the query returns, and finding none
        /// counts as success. The query runs on the thread pool.
        /// </summary>
        async Task<bool> DeleteIfExisting<T>() where T : DocBaseModel, new()
        {
            var doc = await Task.Run(new Func<T>(GetFirstDocumentOfType<T>));
            if (doc == null)
                return true;
            return await Repo.DeleteAsync<T>(doc, "system");
        }

        Task<bool> DeleteLocallyAsync(string id)
        {
            return InternalStorageService.Delete(id);
        }

        /// <summary>
        /// Under Lock, refreshes the user's app version and time zone, sets the localizer's locales
        /// if none are configured, and creates or updates the PhoneDevice document. The user and
        /// the device are each saved only when something changed.
        /// </summary>
        public async Task UpdateEnvironmentData()
        {
            await Lock();
            try
            {
                var doc = await GetUserDoc();                
                if (doc != null)
                {
                    EnvironmentDetails deets = GetEnvironmentDetails();
                    
                    var dirty = false;
                    var newAppVersion = deets?.AppVersion;
                    if (doc.AppVersion != newAppVersion)
                    {
                        doc.AppVersion = newAppVersion;
                        dirty = true;
                    }
                    // Stores a new SmartTimeZoneInfo when there is none, or when its offset in
                    // milliseconds differs from the current local offset.
                    if (doc.TimeZone == null || doc.TimeZone.UtcOffset.TotalMilliseconds != deets.UtcOffset)
                    {
                        doc.TimeZone = new SmartTimeZoneInfo(TimeZoneInfo.Local, DateTime.Now);
                        dirty = true;
                    }
                    if (dirty)
                    {
                        await Repo.SaveAsync<IdmUser>(doc);
                        _cachedUser = doc;
                    }                    

                    // Without a configuration, locales come from the app config's
                    // "supported-languages" list; a null or empty result falls back to en-US and
                    // en.
                    if (!Localize.HasConfiguration())
                    {
                        var supportedLocales = Localize.GetSupportedLocales(ConfigBuilder.GetAppConfiguration()
                            .GetJson<List<string>>("supported-languages"));
                        if (supportedLocales == null || !supportedLocales.Any())
                            supportedLocales = new List<string>()
                            {
                                "en-US",
                                "en",
                            };
                        Localize.SetUserSupportedLocales(supportedLocales);
                    }

                    if (deets?.DeviceId != null)
                    {
                        // The device is looked up by an id built from the environment details and
                        // the user; a missing device is created and marked for saving.
                        var deviceId = PhoneDevice.CreateCouchId(deets, doc);
                        var device = await Repo.GetAsync<PhoneDevice>(deviceId);
                        bool dirtyDevice = false;
                        if (device == null)
                        {
                            dirtyDevice = true;
                            device = new PhoneDevice(doc, deets);
                        }

                        var localePreferences = Localize.GetUserSupportedLanguages();
                        if (localePreferences != null)
                        {
                            if (device.LocalePreferences == null)
                            {
                                device.LocalePreferences = localePreferences;
                                dirtyDevice = true;
                            }
                            else
                            {
                                // Only additions trigger a rewrite, and case is ignored. Stored
                                // [en-US, fr] with current [en-US] has nothing missing and stays
                                // as it is, while current [de] replaces it.
                                var missingPrefs =
                                    localePreferences.Except(device.LocalePreferences,
                                        StringComparer.OrdinalIgnoreCase);
                                if (missingPrefs != null && missingPrefs.Any())
                                {
                                    device.LocalePreferences = localePreferences;
                                    dirtyDevice = true;
                                }
                            }
                        }
                        else if (device.LocalePreferences != null)
                        {
                            // When the localizer reports no preferences, the stored list is
                            // cleared.
                            device.LocalePreferences = localePreferences;
                            dirtyDevice = true;
                        }

                        if (!device.HasEqualDetails(doc, deets))
                        {
                            device.UpdateDetails(deets);
                            dirtyDevice = true;
                        }

                        if (dirtyDevice)
                            await Repo.SaveAsync(device);
                    }
                }
            }
            catch (Exception e)
            {
                LogError("Error updating App meta data", e);
            }
            finally
            {
                ReleaseLock();
            }
        }

        /// <summary>
        /// Holds Lock for the whole deletion; any exception turns into false.
        /// </summary>
        public async Task<bool> DeleteUser()
        {
            await Lock();
            try
            {
                return await DoDeleteUser();
            }
            catch
            {
                return false;
            }
            finally
            {
                ReleaseLock();
            }
        }

        async Task<bool> DoDeleteUser()
        {
            // Caches are cleared before anything is deleted; the change listeners stay registered.
            _cachedUser = null;
            _cachedUserLookup = null;
            _unsafeCachedUser = null;

            var result = await DeleteIfExisting<IdmUser>();
            // &= evaluates its right side even after a failure, so every deletion is attempted;
            // the result is true only when all four succeed.
            result &= await DeleteIfExisting<UserLookup>();
            result &= await DeleteIfExisting<UserStats>();
            result &= await DeleteLocallyAsync("bootstrap");
            return result;
        }

        /// <summary>
        /// Holds Lock and then the semaphore for the whole update, so it reads the lookup through
        /// DoGetUserLookup and the user straight from the store; calling GetUserDoc here would wait
        /// on the semaphore it already holds.
        /// </summary>
        public async Task UpdateAuthenticationStatus(bool isAuthenticated, bool isEmailVerified)
        {
            await Lock();
            await LockGetUser();
            try
            {
                var lookup = await DoGetUserLookup();
                if (lookup == null)
                    return;
                var user = await Repo.GetAsync<IdmUser>(lookup.IdmUserId);
                if (user == null)
                    return;
                bool dirty = false;
                // Only upgrades: passing false leaves AuthType as it is.
                if (isAuthenticated)
                {
                    if (user.AuthType != IdmUser.IdmAuthType.Authenticated)
                    {
                        user.AuthType = IdmUser.IdmAuthType.Authenticated;
                        dirty = true;
                    }
                }

                // The email status is always set one way or the other: Verified when the flag is
                // true, Waiting when it is false.
                if (isEmailVerified)
                {
                    if (user.EmailVerification != IdmUser.EmailVerificationStatus.Verified)
                    {
                        user.EmailVerification = IdmUser.EmailVerificationStatus.Verified;
                        dirty = true;
                    }
                }
                else if (user.EmailVerification != IdmUser.EmailVerificationStatus.Waiting)
                {
                    user.EmailVerification = IdmUser.EmailVerificationStatus.Waiting;
                    dirty = true;
                }
                
                if (dirty)
                {
                    await Repo.SaveAsync(user);
                    // The store copy replaces the cache, so any unsaved edits on the previously
                    // cached instance are dropped.
                    _cachedUser = user;
                }
            }
            catch(Exception e)
            {
                LogError("Error updating AuthType",e);
            }
            finally
            {
                ReleaseGetUserLock();
                ReleaseLock();
            }
        }

        /// <summary>
        /// Reads the store synchronously under Lock. Any failure gives null, and when there are
        /// several stats documents, the first one returned wins.
        /// </summary>
        public async Task<UserStats> GetUserStats()
        {
            await Lock();
            try
            {
                var stats = Repo.GetAllDocumentsOfType<UserStats>(Int32.MaxValue);
                return stats?.FirstOrDefault();
            }
            catch
            {
                return null;
            }
            finally
            {
                ReleaseLock();
            }
        }

        public async Task RemoveUserProfileTag(IdmUser.Tag tag)
        {
            await RemoveUserProfileTags(new List<IdmUser.Tag>() { tag });
        }

        /// <summary>
        /// Uses the same 10-try pattern as AddUserProfileTags. All existing tags of the first given
        /// tag's type are removed first; then one entry equal to each given tag is removed, which
        /// can also drop a tag of another type.
        /// </summary>
        public async Task RemoveUserProfileTags(List<IdmUser.Tag> tags)
        {
            if (tags == null || tags.Count == 0)
                return;
            
            bool success = false;
            int numTries = 0;
            while (numTries < 10 && !success)
            {
                try
                {
                    numTries++;
                    await Lock();
                    var user = await GetUserDoc();
                    
                    var usableTags = user.Tags.ToList();
                    usableTags.RemoveAll(t => t.Type == tags[0].Type);

                    foreach (var tag in tags)
                    {
                        usableTags.Remove(tag);
                        user.Tags = usableTags;
                    }
                    await Repo.SaveAsync(user);
                    success = true;
                    _cachedUser = user;
                }
                catch (Exception e)
                {
                    Logging.Error("Error removing profile tags" + e.Message);
                }
                finally
                {
                    ReleaseLock();
                }
            }

            if (!success)
            {
                LogError("Error updating profile tags, could not save document");
            }
        }
        
        /// <summary>
        /// A null list from the store becomes null; otherwise it returns the first document, or
        /// null when there is none.
        /// </summary>
        T GetFirstDocumentOfType<T>() where T : DocBaseModel, new()
        {
            var docs = Repo.GetAllDocumentsOfType<T>(int.MaxValue);
            if (docs == null)
                return null;
            return docs.FirstOrDefault();
        }
    }
}

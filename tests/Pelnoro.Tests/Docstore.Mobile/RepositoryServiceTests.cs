/*
 * Runs the mobile document repository against a local store with a unique name and a "server" that
 * is a temporary folder given as a file URL. Each test gets a new repository and a new folder, and
 * Dispose deletes both. Default metadata is set after Initialize, and the event tests show it
 * filling each saved document's channels and creator. The tests cover date-range queries, change
 * listeners with pause and resume, a sync that pushes and pulls by channel, a sync that fails,
 * lookups of missing ids, revision conflicts in a batch, expiration, and queries on a property
 * that some documents lack.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LANBEREX.Docstore;
using LANBEREX.Docstore.Auth;
using LANBEREX.Docstore.Mobile;
using LANBEREX.Docstore.Models;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Pelnoro.Tests.Docstore.Mobile
{
    public class RepositoryServiceTests : IDisposable
    {
        /// <summary>
        /// A new folder for each test instance, so no two tests share server files.
        /// </summary>
        readonly string server = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"))).FullName;
        readonly RepositoryService repo = new RepositoryService();
        readonly IdmUser user = new IdmUser("u1") { InformalGivenName = "Ann" };
        /// <summary>
        /// A fixed start time with a +1 hour offset. Every event time is an offset from it.
        /// </summary>
        readonly DateTimeOffset t0 = new DateTimeOffset(2024, 3, 1, 8, 0, 0, TimeSpan.FromHours(1));

        public RepositoryServiceTests()
        {
            Assert.True(repo.Initialize(new RepositoryInitOptions
            {
                LocalName = "db" + Guid.NewGuid().ToString("N"),
                ServerUrl = new Uri(server).ToString(),
                EncryptionKey = "key"
            }));
            repo.SetDefaultMetaData(new[] { "lookup1" }, new[] { "u1", "lookup1" }, "u1");
        }

        public void Dispose()
        {
            repo.DeleteLocalStore();
            Directory.Delete(server, true);
        }

        [Fact]
        public async Task ABloodGlucoseEventIsSavedAndReadBackByDateRangeInOrder()
        {
            // Saved out of order at +2, +0, +30 and +1 hours, so any ordering in the result comes
            // from the query.
            foreach (var hours in new[] { 2, 0, 30, 1 })
            {
                Assert.True(await repo.SaveAsync(new GlucoseEvent(user, t0.AddHours(hours))));
            }

            // Both ends of the range are included, so the events at +0, +1 and +2 hours return in
            // ascending order and the one at +30 hours is left out.
            var events = await repo.GetEventsAsync<GlucoseEvent>(t0, t0.AddHours(2), isAscending: true);
            Assert.Equal(new[] { t0, t0.AddHours(1), t0.AddHours(2) }, events.Select(e => e.TimeStamp.Value));
            Assert.Equal(new List<string> { "lookup1" }, events[0].Channels);
            Assert.Equal("u1", events[0].Creator);

            // With the default order and a limit of one, the +30 hour event is the one returned,
            // the latest in the range.
            var latest = await repo.GetEventsAsync<GlucoseEvent>(t0, t0.AddDays(2), resultLimit: 1);
            Assert.Equal(t0.AddHours(30), latest.Single().TimeStamp);
        }

        [Fact]
        public void AChangeListenerSeesASavedDocumentUntilPaused()
        {
            // The listener fires on another thread, so the events are collected where TryTake can
            // wait for them.
            var seen = new BlockingCollection<RepoQueryChangedEventArgs<GlucoseEvent>>();
            repo.AddDocumentChangeListener<GlucoseEvent>(t0.AddDays(-1), t0.AddDays(1), (s, e) => seen.Add(e));
            // Adding a listener raises it once right away with the current results, which are
            // none.
            Assert.True(seen.TryTake(out var initial, 5000));
            Assert.Empty(initial.Results);

            var saved = new GlucoseEvent(user, t0);
            repo.Save(saved);
            // The save raises the listener again, and the saved document is the only result.
            Assert.True(seen.TryTake(out var changed, 5000));
            Assert.Equal(saved.Id, changed.Results.Single().Key);

            repo.PauseAllDocumentChangeListeners();
            repo.Save(new GlucoseEvent(user, t0.AddHours(1)));
            // While paused, the second save raises nothing within half a second.
            Assert.False(seen.TryTake(out _, 500));
            repo.ResumeAllDocumentChangeListeners();
            // Resuming delivers one event holding both saved documents.
            Assert.True(seen.TryTake(out var resumed, 5000));
            Assert.Equal(2, resumed.Results.Count);
        }

        [Fact]
        public void SyncPushesALocalDocumentAndPullsOnePlacedOnTheServerInItsChannels()
        {
            var local = new GlucoseEvent(user, t0);
            repo.Save(local);
            // Each JSON file in the folder stands for a server document. The "lookup1" document is
            // in channel "lookup1", and "other" is in channel "other".
            File.WriteAllText(Path.Combine(server, "lookup1.json"),
                "{\"_id\":\"lookup1\",\"_rev\":\"1-a\",\"docType\":\"userlookup\",\"idmUserId\":\"u1\",\"channels\":[\"lookup1\"]}");
            File.WriteAllText(Path.Combine(server, "other.json"),
                "{\"_id\":\"other\",\"_rev\":\"1-b\",\"docType\":\"userlookup\",\"channels\":[\"other\"]}");

            using var completed = new ManualResetEventSlim();
            repo.SyncStatusChanged += (s, e) =>
            {
                if (RepoSyncStatus.IsSyncCompleted(e.DirectionalStatus))
                {
                    completed.Set();
                }
            };
            // The sync asks only for channel "lookup1".
            repo.StartSync(new CookieAuthSyncOptions(new SyncSessionCookie { SessionId = "s1" }, false, new[] { "lookup1" }));

            Assert.True(completed.Wait(5000));
            // The local event was pushed, so some server file now carries its _id.
            Assert.Contains(local.Id, Directory.GetFiles(server).Select(f => (string)JObject.Parse(File.ReadAllText(f))["_id"]));
            Assert.Equal("u1", repo.Get<UserLookup>("lookup1").IdmUserId);
            // Not pulled, because its channel was not in the sync's list.
            Assert.Null(repo.Get<UserLookup>("other"));
            Assert.True(repo.GetSyncStatus().IsSyncCompleted());
            Assert.NotNull(repo.GetLastSynctime());
        }

        [Fact]
        public void ASyncToAServerThatCannotBeReachedStopsWithAnErrorThatIsNoAuthorizationError()
        {
            // Replaces the store with one whose server path does not exist. No encryption key is
            // given this time.
            repo.DeleteLocalStore();
            repo.Initialize(new RepositoryInitOptions { LocalName = "db" + Guid.NewGuid().ToString("N"), ServerUrl = new Uri(Path.Combine(server, "absent")).ToString() });
            var stopped = new TaskCompletionSource<RepoAuthChangedEventArgs>();
            // Raised when the sync stops. The test captures the first occurrence.
            repo.AuthChanged += (s, e) => stopped.TrySetResult(e);
            repo.StartSync(new SimpleAuthSyncOptions("u1", "pw", false, null));

            Assert.True(stopped.Task.Wait(5000));
            // The stop is reported, but not as an authorization error.
            Assert.False(stopped.Task.Result.IsAuthorizationError);
            Assert.Equal(DirectionalSyncState.Stopped, repo.GetSyncStatus().DirectionalStatus.State);
            Assert.NotNull(repo.GetSyncStatus().DirectionalStatus.Error);
        }

        [Fact]
        public void UnknownIdsGiveNothingAndAStaleSaveWinsUnlessABatchFailsOnConflict()
        {
            Assert.Null(repo.Get<UserLookup>("missing"));
            Assert.Null(repo.GetJson("missing"));
            // Deleting a document that is not stored returns false.
            Assert.False(repo.Delete(new UserLookup("missing", "u1"), "u1"));

            var first = new UserLookup("lookup1", "u1");
            repo.Save(first);
            // This copy holds the revision from before the second save.
            var stale = repo.Get<UserLookup>("lookup1");
            first.IdmUserId = "u2";
            repo.Save(first);
            stale.IdmUserId = "u3";

            // With both flags set, the batch fails on the stale revision and leaves "u2" in place.
            Assert.False(repo.SaveBatch(new[] { stale }, true, true));
            Assert.Equal("u2", repo.Get<UserLookup>("lookup1").IdmUserId);
            // A save with no concurrency control: the last write wins.
            Assert.True(repo.Save(stale));
            Assert.Equal("u3", repo.Get<UserLookup>("lookup1").IdmUserId);
        }

        [Fact]
        public async Task AnExpiredDocumentIsGoneAndAQueryLeavesOutDocumentsMissingItsProperty()
        {
            var expiring = new UserLookup("lookup1", "u1");
            repo.Save(expiring);
            // An expiry already in the past removes the document at once.
            Assert.True(await repo.SetExpiration(expiring.Id, DateTimeOffset.UtcNow.AddSeconds(-1)));
            Assert.Null(repo.Get<UserLookup>(expiring.Id));
            // Setting an expiry on a missing id returns false.
            Assert.False(await repo.SetExpiration("missing", DateTimeOffset.UtcNow));

            // Saved with false as the second argument, so the document lacks the created-on
            // property that the query below filters on.
            repo.Save(new UserLookup("undated", "u1"), false);
            repo.Save(new UserLookup("dated", "u1"));
            // The range spans one day either side of now, which covers both saves. Only the dated
            // document is returned.
            var found = await repo.GetDocumentsByCreatedOn<UserLookup>(DateTimeOffset.Now.AddDays(-1), DateTimeOffset.Now.AddDays(1));
            Assert.Equal(new[] { "dated" }, found.Select(d => d.Id));
        }
    }
}

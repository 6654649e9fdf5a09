/*
 * Adds a list sink to the static logger and checks which entries reach it: the level filter, the
 * message built from an enum's Description text with placeholders filled in, and the caller's
 * method name. The sink is removed in a finally block because the logger is shared by every test
 * in the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LANBEREX.Common.Mobile.Core;
using Microsoft.Extensions.Logging;
using Xunit;

namespace Pelnoro.Tests.Common
{
    public class LoggingTests
    {
        /// <summary>
        /// The minimum level of Warning keeps Info entries out of Entries.
        /// </summary>
        class ListSink : ILogSink
        {
            public readonly List<LogEntry> Entries = new List<LogEntry>();
            public LogLevel MinLevel { get; set; } = LogLevel.Warning;
            public void WriteOut(LogEntry entry) => Entries.Add(entry);
        }

        enum Failure
        {
            /// <summary>
            /// "{id}" is a placeholder, replaced by the value of the matching dictionary key.
            /// </summary>
            [System.ComponentModel.Description("Reading {id} failed")]
            ReadFailure
        }

        [Fact]
        public void EntriesAtOrAboveTheSinkLevelReachItWithTheirCaller()
        {
            var sink = new ListSink();
            // Static registration means the sink receives entries from every test logging at the
            // same time.
            Logger.AddSinkStatic(sink);
            try
            {
                Logger.Info("not for this sink");
                // "{id}" becomes "42", giving "ReadFailure | Reading 42 failed".
                Logger.Error(Failure.ReadFailure, new Dictionary<string, string> { { "{id}", "42" } });
                // A false condition returns false and logs "Assertion failed: " followed by the
                // text.
                Assert.False(Logger.Assert(false, "value was null"));

                // Other tests log at the same time: only this test's entries are looked at.
                var mine = sink.Entries.Where(e => e.MethodName == nameof(EntriesAtOrAboveTheSinkLevelReachItWithTheirCaller));
                Assert.Equal(new[] { "ReadFailure | Reading 42 failed", "Assertion failed: value was null" }, mine.Select(e => e.Message));
                // GetLastMessages keeps recent entries regardless of sink, so the assertion
                // message appears there as well.
                Assert.Contains(Logger.GetLastMessages(), e => e.Message == "Assertion failed: value was null");
            }
            finally
            {
                // Removes the static sink even when an assertion fails, so it does not collect
                // entries from later tests.
                Logger.RemoveSinkStatic(sink);
            }
        }
    }
}

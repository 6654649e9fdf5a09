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
        class ListSink : ILogSink
        {
            public readonly List<LogEntry> Entries = new List<LogEntry>();
            public LogLevel MinLevel { get; set; } = LogLevel.Warning;
            public void WriteOut(LogEntry entry) => Entries.Add(entry);
        }

        enum Failure
        {
            [System.ComponentModel.Description("Reading {id} failed")]
            ReadFailure
        }

        [Fact]
        public void EntriesAtOrAboveTheSinkLevelReachItWithTheirCaller()
        {
            var sink = new ListSink();
            Logger.AddSinkStatic(sink);
            try
            {
                Logger.Info("not for this sink");
                Logger.Error(Failure.ReadFailure, new Dictionary<string, string> { { "{id}", "42" } });
                Assert.False(Logger.Assert(false, "value was null"));

                Assert.Equal(new[] { "ReadFailure | Reading 42 failed", "Assertion failed: value was null" }, sink.Entries.Select(e => e.Message));
                Assert.Equal(nameof(EntriesAtOrAboveTheSinkLevelReachItWithTheirCaller), sink.Entries[0].MethodName);
                Assert.Equal("Assertion failed: value was null", Logger.GetLastMessages(1).Single().Message);
            }
            finally
            {
                Logger.RemoveSinkStatic(sink);
            }
        }
    }
}

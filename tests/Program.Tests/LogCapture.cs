using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace Program.Tests
{
    /// <summary>Takes the place of the static Serilog logger while a test runs and keeps what was written.</summary>
    public sealed class LogCapture : ILogEventSink, IDisposable
    {
        private readonly ILogger _previous = Log.Logger;
        private readonly List<LogEvent> _events = new List<LogEvent>();

        public LogCapture()
        {
            Logger = new LoggerConfiguration().MinimumLevel.Verbose().WriteTo.Sink(this).CreateLogger();
            Log.Logger = Logger;
        }

        public ILogger Logger { get; }

        public IReadOnlyList<string> Messages
        {
            get { lock (_events) return _events.Select(e => e.RenderMessage()).ToList(); }
        }

        public void Emit(LogEvent logEvent)
        {
            lock (_events) _events.Add(logEvent);
        }

        public void Dispose() => Log.Logger = _previous;
    }

    [CollectionDefinition(Name, DisableParallelization = true)]
    public class HostCollection
    {
        /// <summary>Tests that set the static iikoFront context or the static logger.</summary>
        public const string Name = "iikoFront";
    }
}

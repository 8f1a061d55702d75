/*
 * Runs the subclass's Elapsed on a timer, once right after Start and then every Interval, and tags
 * every log entry with the worker's name. A tick that arrives while the previous run is still
 * going is dropped, not queued. An exception from Elapsed is logged, so later ticks still run.
 * Dispose takes the timer out and disposes it, which stops further ticks.
 */
using System;
using System.Threading;
using Serilog;

namespace Awesome.Worker.Base
{
    /// <summary>
    /// Background work done once when the worker starts and then on its interval, one run at a time, until it is disposed.
    /// </summary>
    public abstract class BaseWorker : IDisposable
    {
        private readonly object _running = new object();
        private Timer _timer;

        protected BaseWorker(string name, TimeSpan interval, ILogger logger)
        {
            Name = name;
            Interval = interval;
            Logger = (logger ?? Log.Logger).ForContext("Worker", name);
        }

        public string Name { get; }
        public TimeSpan Interval { get; }
        public ILogger Logger { get; }

        public void Start()
        {
            _timer = new Timer(_ => Run(), null, TimeSpan.Zero, Interval);
            Logger.Information("{Worker} started, every {Interval}", Name, Interval);
        }

        public abstract void Elapsed();

        private void Run()
        {
            // This check does not block, so an overlapping tick returns at once instead of holding
            // a pool thread.
            if (!Monitor.TryEnter(_running))
                return;
            try
            {
                Elapsed();
            }
            catch (Exception ex)
            {
                Logger.Error(ex, "{Worker} failed: {ErrorMessage}", Name, ex.Message);
            }
            finally
            {
                Monitor.Exit(_running);
            }
        }

        public virtual void Dispose()
        {
            Interlocked.Exchange(ref _timer, null)?.Dispose();
        }
    }
}

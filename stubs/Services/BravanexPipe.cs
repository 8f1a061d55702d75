// Stand-in for the Bravanex app's end of its local pipe: it takes the orders that the plugin sends, one JSON line each,
// keeps them and prints them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Stubs.Services
{
    public sealed class BravanexPipe : IDisposable
    {
        private readonly List<JObject> _messages = new List<JObject>();
        private readonly TextWriter _log;
        private volatile bool _stopped;
        private NamedPipeServerStream _pipe;

        public BravanexPipe(string pipeName, TextWriter log)
        {
            PipeName = pipeName;
            _log = log;
            new Thread(Listen) { IsBackground = true, Name = "bravanex-pipe" }.Start();
        }

        public string PipeName { get; }

        public IReadOnlyList<JObject> Messages
        {
            get { lock (_messages) return _messages.ToList(); }
        }

        private void Listen()
        {
            while (!_stopped)
            {
                try
                {
                    using (_pipe = new NamedPipeServerStream(PipeName, PipeDirection.In, 1))
                    {
                        _pipe.WaitForConnection();
                        using var reader = new StreamReader(_pipe);
                        string line;
                        while ((line = reader.ReadLine()) != null)
                        {
                            lock (_messages) _messages.Add(JObject.Parse(line));
                            lock (_log) _log.WriteLine($"bravanex {PipeName} <- {line}");
                        }
                    }
                }
                catch (Exception exception)
                {
                    if (!_stopped)
                        lock (_log) _log.WriteLine($"bravanex {PipeName}: {exception.Message}");
                }
            }
        }

        public void Dispose()
        {
            _stopped = true;
            try
            {
                // Wakes the pipe waiting for a connection so that it ends.
                using var wake = new NamedPipeClientStream(".", PipeName, PipeDirection.Out);
                wake.Connect(200);
            }
            catch (Exception)
            {
                _pipe?.Dispose();
            }
        }
    }
}

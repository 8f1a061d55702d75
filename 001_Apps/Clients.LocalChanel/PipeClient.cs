/*
 * Writes each message as one line of compact JSON, UTF-8 without a byte order mark, to a named
 * pipe on this machine, opening a new connection for every message. A lock serializes sends, so
 * concurrent callers take turns on the pipe. A server that doesn't accept within one second, or a
 * refused or broken pipe, is logged as a warning and returns false. Other exceptions, such as
 * serialization failures, propagate.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;
using Clients.LocalChanel.Interfaces;
using Newtonsoft.Json;
using Serilog;

namespace Clients.LocalChanel
{
    public class PipeClient : IPipeClient
    {
        private readonly object _sync = new object();
        private const int ConnectTimeoutMilliseconds = 1000;

        private readonly string _pipeName;
        private readonly ILogger _logger;

        public PipeClient(string pipeName, ILogger logger = null)
        {
            _pipeName = pipeName;
            _logger = logger ?? Log.Logger;
        }

        /// <summary>
        /// Only logs; no connection is opened until a message is sent.
        /// </summary>
        public void StartClient() => _logger.Information("Local pipe client of {PipeName} started", _pipeName);

        public bool SendMessage(object message)
        {
            lock (_sync)
            {
                try
                {
                    using var pipe = new NamedPipeClientStream(".", _pipeName, PipeDirection.Out);
                    pipe.Connect(ConnectTimeoutMilliseconds);
                    // Without a BOM, the first line the server reads starts directly with the
                    // JSON.
                    using var writer = new StreamWriter(pipe, new UTF8Encoding(false));
                    writer.WriteLine(JsonConvert.SerializeObject(message, Formatting.None));
                    writer.Flush();
                    return true;
                }
                catch (Exception ex) when (ex is TimeoutException || ex is IOException || ex is UnauthorizedAccessException)
                {
                    _logger.Warning("Local pipe {PipeName} could not be reached: {ErrorMessage}", _pipeName, ex.Message);
                    return false;
                }
            }
        }
    }
}

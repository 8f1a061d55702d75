using System;
using System.Net.Http;

namespace TerminalMonitoring.Sdk.Interfaces
{
    /// <summary>
    /// Takes each HTTP request that a client made, for the terminal's monitoring.
    /// </summary>
    public interface IRequestItemProcessingService
    {
        void Process(HttpRequestMessage request, HttpResponseMessage response, TimeSpan duration, Exception exception = null);
    }
}

/*
 * Exception for network connection failures that can also carry a transaction id; the network and
 * status-check pipelines in RetryPolicyExtension retry when they see this type.
 */
using System;
using System.Net.Sockets;

namespace ZallaTix.Sdk.Exceptions
{
    public class NetworkConnectException : Exception
    {
        /// <summary>
        /// Stays null unless a constructor that takes transactionId was used.
        /// </summary>
        public string TransactionId { get; }
        
        public NetworkConnectException()
        {
        }

        public NetworkConnectException(string message) : base(message)
        {
        }

        public NetworkConnectException(string message, string transactionId) : base(message)
        {
            this.TransactionId = transactionId;
        }

        public NetworkConnectException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public NetworkConnectException(string message, string transactionId, Exception innerException) : base(message, innerException)
        {
            TransactionId = transactionId;
        }
    }
}

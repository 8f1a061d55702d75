using System;
using System.Linq;
using ZallaTix.Sdk.Exceptions;

namespace ZallaTix.Sdk.Processors
{
    /// <summary>
    /// Turns what the scan window returns into a sale token: the code itself, or the token in the query of a scanned link.
    /// </summary>
    public class TransformerProcessor
    {
        private static readonly string[] TokenParameters = { "token", "saleToken", "bst" };

        public string Process(string scanned)
        {
            var text = scanned?.Trim();
            if (string.IsNullOrEmpty(text))
                throw new CancellationOperationException("Код оплаты не отсканирован");

            if (!Uri.TryCreate(text, UriKind.Absolute, out var uri) || string.IsNullOrEmpty(uri.Query))
                return text;

            var token = uri.Query.TrimStart('?').Split('&')
                .Select(pair => pair.Split(new[] { '=' }, 2))
                .Where(pair => pair.Length == 2 && TokenParameters.Contains(pair[0], StringComparer.OrdinalIgnoreCase))
                .Select(pair => Uri.UnescapeDataString(pair[1]))
                .FirstOrDefault();
            return string.IsNullOrEmpty(token) ? text : token;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Net;

namespace IxnoVik.App.Helpers
{
    public static class UriExtensions
    {
        /// <summary>
        /// The query as URL-decoded values by key; a key without a value maps to an empty string.
        /// </summary>
        public static IDictionary<string, string> ParseQueryString(this Uri uri)
        {
            var values = new Dictionary<string, string>();
            foreach (var pair in uri.Query.TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                values[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : string.Empty;
            }

            return values;
        }
    }
}

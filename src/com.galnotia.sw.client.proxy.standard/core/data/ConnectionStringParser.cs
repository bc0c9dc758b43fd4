/*
 * Reads one value out of a semicolon-separated key=value string. Any failure yields an empty
 * string: empty input, a missing, repeated or valueless key.
 */
using System;
using System.Linq;

namespace com.galnotia.sw.client.proxy.standard.core.data
{
    public static class ConnectionStringParser
    {
        public static string GetValue(string ConnectionString, string Key)
        {
            string value;

            try
            {
                if ((String.IsNullOrWhiteSpace(ConnectionString) || String.IsNullOrWhiteSpace(Key)))
                    throw new ArgumentException("Connection string or key are empty.");

                var parameters = ConnectionString.Split(';');
                // Keys match case-sensitively with only trailing spaces trimmed, so " Port" with a
                // leading space never matches "Port".
                var keyParameterCollection = parameters.Where(x => x.Split('=')[0].TrimEnd().Equals(Key, StringComparison.InvariantCulture));
                if (((keyParameterCollection == null) || !keyParameterCollection.Any()))
                    throw new ArgumentException(String.Format("Connection string doesn't contain a {0} property.", Key));

                // A key present twice makes SingleOrDefault throw, and the catch turns that into
                // an empty string.
                var keyParameter = parameters.SingleOrDefault(x => x.Split('=')[0].TrimEnd().Equals(Key, StringComparison.InvariantCulture));
                // Splitting into at most two parts keeps any later '=' in the value, so
                // "Token=ab=c" gives "ab=c".
                value = keyParameter.Split(new[] { '=' }, 2)[1];
            }
            catch (Exception)
            {
                value = String.Empty;
            }
            finally { }
            return value;
        }
    }
}
